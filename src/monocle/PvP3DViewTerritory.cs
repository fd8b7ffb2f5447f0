/*
 * Wraps the PVPNodeOrg on the same object and forwards its rule, orb and difficulty calls. It adds
 * click handling and a repeating pulse toward neighbouring territories. ActivatePulse keeps only
 * the neighbours with the smallest distanceFromTop. Update then spawns one pulse prefab per kept
 * neighbour every pulseTime seconds until DisablePulse.
 */
namespace jalvabex.prirovex.monocle
{
    using System;
    using System.Collections.Generic;
    using jalvabex.prirovex.sharedcomponents;
    using jalvabex.prirovex.sharedcomponents.core;
    using UnityEngine;

    [RequireComponent(typeof(PVPNodeOrg))]
    public class PvP3DViewTerritory : MonoBehaviour
    {
        private MonocleAssetsManagementService assetsMgtService;

        [SerializeField] private PvP3DViewTerritoryPulse pulsePrefab;
        public Collider territoryCollider;
        [DisableField]
        public PVPNodeOrg node;


        bool pulse;
        float pulseTimer;
        float pulseTime=1.5f;
        public int distanceFromTop = 999;
        List<PvP3DViewTerritory> adjacentsList;



        Transform parentTransform;

        Action buttonCallback;


        private void Awake()
        {
            // RequireComponent ensures the node exists, so it can be fetched once in Awake.
            node = GetComponent<PVPNodeOrg>();
        }

        public void Initialize(MonocleAssetsManagementService assetsMgtService)
        {
            this.assetsMgtService = assetsMgtService;
            node.Initialize(this.assetsMgtService);
        }

        private void Update()
        {
            if (pulse)
            {
                pulseTimer -= Time.deltaTime;
                // The first burst comes one full pulseTime (1.5 s) after ActivatePulse, because
                // ActivatePulse sets the timer to that value rather than zero.
                if (pulseTimer <= 0)
                {
                    pulseTimer = pulseTime;
                    foreach (var item in adjacentsList)
                    {
                        // Each pulse is parented to this territory's parent and starts at this
                        // territory's position.
                        var newPulse = Instantiate(pulsePrefab, transform.parent);
                        newPulse.transform.position = transform.position;
                        newPulse.ActivatePulse(item);
                    }
                }
            }
        }

        public void OnButton(Collider hitCollider)
        {
            if(buttonCallback != null)
            {
                // Clicks are routed with the collider that was hit, and only a match with this
                // territory's own collider triggers the callback.
                if (territoryCollider == hitCollider)
                {
                    buttonCallback();
                }
            }
        }


        public void SetData(Action callback)
        {
            buttonCallback = callback;
        }

        public void EnableOrb(bool enabled)
        {
            node.EnableOrb(enabled);
        }

        public void SetDifficultyEffect(float difficulty, bool enabled)
        {
            node.SetDifficultyEffect(difficulty, enabled);
        }

        public void SetRandomRule()
        {
            node.SetRandomRule();
        }

        public void SetElementRule(ElementRuleType type)
        {
            node.SetElementRule(type);
        }


        /// <summary>
        /// This filters the caller's list in place, so the list passed in loses its farther entries
        /// too.
        /// </summary>
        public void ActivatePulse(List<PvP3DViewTerritory> adjacents)
        {
            pulse = true;
            pulseTimer = pulseTime;
            adjacentsList = adjacents;

            // The scan starts at 999, matching the default distanceFromTop. For distances 3, 2, 2
            // and 5, the lowest is 2 and both entries at 2 are kept.
            var lowestDist = 999;
            foreach (var item in adjacentsList)
            {
                if(item.distanceFromTop < lowestDist)
                {
                    lowestDist = item.distanceFromTop;
                }
            }

            // Removals are collected first, because removing from a List while enumerating it with
            // foreach throws InvalidOperationException.
            var removeList = new List<PvP3DViewTerritory>();
            foreach (var item in adjacentsList)
            {
                if (item.distanceFromTop > lowestDist)
                {
                    removeList.Add(item);
                }
            }
            foreach (var item in removeList)
            {
                adjacentsList.Remove(item);
            }
        }

        public void DisablePulse()
        {
            pulse = false;
        }


    }
}
