/*
 * Gathers every RacingGameObject under this object into Items and their RacingObject models into
 * LogicItems, in matching order. FillFromChildren rebuilds both lists from scratch. TotalBonuses
 * is not set here.
 */
using System.Collections.Generic;
using App.Models;
using UnityEngine;

namespace App.Controllers.Racing
{
    public class RacingContainer : MonoBehaviour
    {
        public int TotalBonuses;
        public List<RacingGameObject> Items = new List<RacingGameObject>();
        public List<RacingObject> LogicItems = new List<RacingObject>();

        public void FillFromChildren()
        {
            var racings = GetComponentsInChildren<RacingGameObject>();
            Items.Clear();
            Items.AddRange(racings);
            LogicItems.Clear();
            
            foreach (var racingGameObject in racings)
            {
                LogicItems.Add(racingGameObject.RacingObject);
            }
        }
    }
}
