/*
 * Drives a fired projectile's lifetime and collisions in a pipe race: once its LifeTime has run
 * out or it hits something, the Boom coroutine plays the explosion and destroys the object.
 * OnTriggerEnter resolves what was hit, preferring a RacingGameObject on the collider's parent
 * over one on the collider itself. Gate hits raise AimReached and hide the gate. Hits on another
 * projectile are handed to PipeRacer.Fire. The _isDead flag makes sure only the first Boom request
 * runs to the end.
 */
using App.Data;
using App.Models;
using Unity.Components.Events;
using Unity.Components.Logs;
using Unity.Components.Scene;
using Unity.Components.SoundsManager;
using UnityEngine;
using System.Collections;


namespace App.Controllers
{
    public class Projectile : SinglePipeRacer
    {
        public const string SPAWNED_ROJECTILE_NAME = "projectile_spawned";
        public const string PROJECTILE_NAME = "projectile";

        /// <summary>
        /// Seconds after _startTime before the projectile explodes on its own.
        /// </summary>
        public float LifeTime;
        /// <summary>
        /// Set by the first Boom that gets past its delay, so any later Boom call returns early.
        /// </summary>
        private bool _isDead;
        public int ParentHashCode;
        public PipeRacer PipeRacer;

        /// <summary>
        /// Raised with the hit gate and this projectile when the trigger touches either gate type.
        /// </summary>
        public WeakEvent<RacingGameObject, Projectile> AimReached = new WeakEvent<RacingGameObject, Projectile>();

        protected override void OnUpdated()
        {
            // This stays true on every later update, so Boom may be started many times; all but
            // the first stop at the _isDead check.
            if (Time.time > _startTime + LifeTime)
            {            
                StartCoroutine(Boom());
            }
        }

        private IEnumerator Boom(bool alarm = true, float time = 0f)
        {
            if (time > 0f)
                yield return new WaitForSeconds(time);


            // The check comes after the optional delay, so a delayed Boom is still dropped if
            // another Boom finished first.
            if (_isDead)
                yield break;

            _isMoving = false;
            _isDead = true;
            var anim = GetComponentInChildren<Animator>();

            if (alarm)
                yield return StartCoroutine(anim.WaitForAnimation("protoBallAlarm"));

            // Runs alongside the rest of Boom rather than being awaited: the projectile rises 2.5
            // units along its up axis over 0.2 seconds while the sound and boom animation play.
            StartCoroutine(UnityUtils.MoveTransform(transform, transform.position + (transform.up * 2.5f), 0.2f));
            
            Sound.Play3DUISoundRandom(SoundConfig.ProjectileCollision, transform.position);
            
            yield return StartCoroutine(anim.WaitForAnimation("protoBallBoom"));
            GameObject.Destroy(gameObject);
        }

        void OnTriggerEnter(Collider other)
        {
            if (other != null && other.gameObject != null)
            {
                var comp = other.gameObject.GetComponent<RacingGameObject>();

                RacingGameObject racingParent = null;
                // The parent's component wins when both exist, so a hit on a child collider counts
                // as a hit on the parent object.
                if (other.transform.parent != null)
                {
                    racingParent = other.transform.parent.GetComponent<RacingGameObject>();
                }

                RacingGameObject foundRacing = null;
                if (racingParent != null)
                {
                    foundRacing = racingParent;
                }
                else if (comp != null)
                {
                    foundRacing = comp;
                }

                if (foundRacing != null)
                {
                    if (foundRacing.RacingObject.Type == RacingObjectType.VirusShootableGates ||
                        foundRacing.RacingObject.Type == RacingObjectType.VirusGates)
                    {
                        var myCollider = GetComponent<Collider>();
                        if (myCollider != null)
                        {
                            myCollider.enabled = false;
                        }

                        // The projectile's own collider is switched off before the event, so it
                        // can't trigger again. The gate's collider and every child mesh renderer
                        // are then hidden. Gates aren't Projectiles, so the else branch below also
                        // explodes this projectile straight away.
                        AimReached.Invoke(foundRacing, this);   
                        other.enabled = false;
                        var rens = other.GetComponentsInChildren<MeshRenderer>();
                        foreach (var ren in rens)
                        {
                            ren.enabled = false;
                        }
                    }

                    if (foundRacing.RacingObject.Type == RacingObjectType.Projectiles)
                    {
                        // A hit whose RacingObject hash equals ParentHashCode is ignored entirely:
                        // no Fire call and no explosion.
                        if (ParentHashCode != foundRacing.RacingObject.GetHashCode())
                        {
                            PipeRacer.Fire(other, foundRacing.RacingObject, transform);
                            // No alarm animation, and the explosion waits 0.1 seconds after Fire
                            // is called.
                            StartCoroutine(Boom(false, 0.1f));
                        }
                    }
                    else
                    {                        
                        StartCoroutine(Boom(false));
                    }                                
                }
            }
        }
    }
}
