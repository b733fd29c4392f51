/*
 * Ties a scene object to its RacingObject model and PipeObject; Active stays false until Start
 * runs.
 */
using App.Models;
using UnityEngine;
using Utils.Splines.Pipes;

namespace App.Controllers
{
    public class RacingGameObject : MonoBehaviour
    {
        public RacingObject RacingObject;

        public PipeObject PipeObject;

        [HideInInspector]
        public bool Active { get; set; }

        public void Start()
        {
            Active = true;
        }
    }
}
