/*
 * Builds a horizontal strip of campaign sector objects from two sector lists and lets the player
 * drag to pan a camera locator along x or tap a mission to select it. Init destroys old children
 * and creates one more sector object than the "c1" list holds, so each "c2" sector sits one slot
 * later. Init then places each object edge to edge and sets the glide target. Each frame, Update
 * glides the locator toward cameraTransformTarget while scrollToPosition is true, then reads input
 * only when no animator transition is running and the pointer is not over UI. A drag moves the
 * locator directly and stops the glide; a short press selects a mission, dispatches its id and
 * sets a new glide x, which Show and SetSide also do by mission id.
 */
using System;
using System.Collections.Generic;
using jalvabex.prirovex.monocle;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using UnityEngine.EventSystems;
using strange.extensions.context.impl;
using strange.extensions.mediation.impl;
namespace jalvabex.prirovex.monocle
{
    public class Campaign3DView : View
    {
        [Inject]
        public PlayerService playerService { get; set; }

        [Inject]
        public CampaignsService campaignsService { get; set; }
     
     

        [Inject]
        public CampaignMissionModelSelectedSignal<string> campaignMissionModelSelectedSignal { get; set; }


        public GameObject cameraLocator; // the animator should be locating this.transofmr.pos and .rotation

        public Camera campaign3DViewCamera;

        [SerializeField]
        public LayerMask campaign3dScrollLayerMask;
        [SerializeField]
        public LayerMask campaign3dTapLayerMask;
        

        public Transform campaignSectorParent; // sectors should be child of this and face forward to campaign3DView.camera

        public CampaignSectorOrg campaignSectorOrgPrefab;
        public GameObject selectionObject;

        public List<CampaignSectorOrg> campaignSectorOrgLists = new List<CampaignSectorOrg>();
        public float scrollScalar = 6f;
        
        /// <summary>
        /// Assigned in Init from this GameObject; Update and SetSide read it, so Init has to run
        /// first.
        /// </summary>
        private Animator myAnimator;

        /// <summary>
        /// Screen position from the previous pressed frame; Vector2.zero means no sample yet, so
        /// the first drag frame only records a position, and a tap is raycast at the last recorded
        /// position.
        /// </summary>
        private Vector2 lastTouchPosition = Vector2.zero;

        private Vector3? touchStart;
        /// <summary>
        /// Seconds of press or drag accumulated across frames; reset to zero on release.
        /// </summary>
        private float touchTime;
        
        /// <summary>
        /// Init copies the locator's whole position here, and later code changes only x, so y and z
        /// stay at their starting values.
        /// </summary>
        private Vector3 cameraTransformTarget = Vector3.zero;
        /// <summary>
        /// True while the locator glides toward cameraTransformTarget; a drag sets it false.
        /// </summary>
        private bool scrollToPosition;

        protected override void Awake()
        {
            base.Awake();
        }


        public virtual void Init()
        {
            myAnimator = GetComponent<Animator>();
            
            // destroy any child campaignSector objects in campaignSectorParent
            for (var i = 0; i < campaignSectorParent.transform.childCount; i++)
            {
                // Destroy is deferred to the end of the frame, so childCount does not shrink
                // inside this loop and every index stays valid.
                Destroy(campaignSectorParent.transform.GetChild(i).gameObject);
            }
            
            List<SectorDefinitionInfo> normalSectors = campaignsService.GetSectors("c1").ToList();
            List<SectorDefinitionInfo> hardSectors = campaignsService.GetSectors("c2").ToList();
            CampaignSectorOrg lastSector = null;
            for (int i = 0; i < normalSectors.Count + 1; i++) // one extra org, hard sectors are offset by one
            {
                CampaignSectorOrg newOrg = Instantiate(campaignSectorOrgPrefab, campaignSectorParent.transform);

                // Example with three sectors in each list: four objects are made: i=0 gets c1[0]
                // and no hard sector, i=1 gets c1[1] and c2[0], i=2 gets c1[2] and c2[1], i=3 gets
                // no normal sector and c2[2].
                SectorDefinitionInfo normalSectorInfo = null;
                SectorDefinitionInfo hardSectorInfo = null;
                if (i >= 0 && i < normalSectors.Count)
                {
                    normalSectorInfo = normalSectors[i];
                }
                // Hard sectors past index normalSectors.Count - 1 get no object, because the loop
                // stops at normalSectors.Count.
                if (i - 1 >= 0 && i - 1 < hardSectors.Count)
                {
                    hardSectorInfo = hardSectors[i - 1];
                }
                
                newOrg.Initialize(this, normalSectorInfo, hardSectorInfo);
                campaignSectorOrgLists.Add(newOrg);
                if (lastSector != null)
                {
                    // align to the right of the previous sector
                    // take the offset between the last sector's rightAlignmentNode and this sector's leftAlignmentNode, and apply that offset
                    Vector3 objectOffsetInPosition = lastSector.rightAlignmentNode.position - newOrg.leftAlignmentNode.position;

                    // Both alignment nodes move with their parents, so shifting the whole object
                    // puts its left node on the previous right node; e.g. previous right node at
                    // x=10 and new left node at x=2 gives an offset of +8.
                    Vector3 alignedPosition = newOrg.transform.position;
                    alignedPosition += objectOffsetInPosition;
                    newOrg.transform.position = alignedPosition;
                }

                lastSector = newOrg;
            }

            // The target starts at the locator's current position, so the first glide stays still
            // until a mission is chosen.
            cameraTransformTarget = cameraLocator.transform.position;
            scrollToPosition = true;
        }

        

        public void Show(Campaign3DViewParams viewParams)
        {
            if (viewParams.shouldShow)
            {
                gameObject.SetActive(true);
                
                // on show, refresh sector orgs (i.e. they might show loot or not)
                foreach (var sectorOrg in campaignSectorOrgLists)
                {
                    // Refreshing happens after SetActive so the sector objects update while
                    // active.
                    sectorOrg.Refresh();
                }
                
                SetSelectionObjectToMission(viewParams.missionID);
            }
            else
            {
                Hide();
            }
        }
        
        public void SetSide(Campaign3DViewParams viewParams)
        {
            Debug.Log("Campaign3DView SetSide : " + viewParams.campaignID);
            // Only "c1" flips to the normal side; every other id, "c2" included, triggers the hard
            // side.
            if (viewParams.campaignID.Equals("c1"))
            {
                myAnimator.SetTrigger("FlipToNormal");
            }
            else
            {
                myAnimator.SetTrigger("FlipToHard");
            }
            SetSelectionObjectToMission(viewParams.missionID);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        private void Update()
        {
            UpdateCameraLocatorPosition();
            
            //don't take touch inputs when the animation is playing
            if (myAnimator.GetAnimatorTransitionInfo(0).normalizedTime > 0f)
            {
                return;
            }
            
            // don't take inputs when ui is giong to be tapped
            if (EventSystem.current.IsPointerOverGameObject() || (Input.touchCount > 0 && EventSystem.current.IsPointerOverGameObject(Input.GetTouch(0).fingerId)))
            {
                return;
            }

            CheckForInputs();
        }

        private void UpdateCameraLocatorPosition()
        {
            if (scrollToPosition)
            {
                // if in scrollToPosition, move camera towards cameraTransformTarget over time
                Vector3 moveTo = Vector3.MoveTowards(cameraLocator.transform.position, cameraTransformTarget, Time.deltaTime * scrollScalar);
                cameraLocator.transform.position = moveTo;
            }
        }

        private void CheckForInputs()
        {
            // Mouse input is checked first; touches are only read when no mouse button is held.
            if (Input.GetMouseButton(0)) // down or drag from 0 title
            {
                ScrollBasedOnTouchPos(Input.mousePosition);
                touchTime += Time.deltaTime;
            }

            else if (Input.touchCount > 0)
            {
                // Only frames in the Moved phase scroll and add time; Began or Stationary touches
                // add nothing.
                if (Input.GetTouch(0).phase == TouchPhase.Moved)
                {
                    ScrollBasedOnTouchPos(Input.GetTouch(0).position);
                    touchTime += Time.deltaTime;
                }
            }
            else // up from 0 title
            {
                // A release counts as a tap only after more than zero and at most 0.2 s of press
                // time; e.g. 0.15 s selects, 0.3 s is treated as a finished drag.
                if (touchTime > 0 && touchTime <= 0.2f)
                {
                    GetObjectUnderTap(lastTouchPosition);
                }

                if (touchStart != null)
                {
                    touchStart = null;
                }
                touchTime = 0;

                // Clearing the sample stops the next drag from jumping by the distance between two
                // separate presses.
                lastTouchPosition = Vector2.zero;
            }
        }

        private void GetObjectUnderTap(Vector2 touchPosition)
        {
            RaycastHit hit;

            Ray ray = campaign3DViewCamera.ScreenPointToRay(touchPosition);
            if (Physics.Raycast(ray, out hit, Mathf.Infinity, campaign3dTapLayerMask.value))
            {
                Debug.Log("Physics.Raycast");
                // The mission component is looked up on the collider's parent, not on the
                // collider's own object.
                CampaignMissionsOrg missionOrg = hit.collider.transform.parent.GetComponent<CampaignMissionsOrg>();
                
                if (missionOrg != null)
                {
                    // if can select
                    if (missionOrg.CanBeTouched())
                    {
                        selectionObject.transform.position = missionOrg.gameObject.transform.position;
                        selectionObject.transform.up = missionOrg.gameObject.transform.up;
                        
                        campaignMissionModelSelectedSignal.Dispatch(missionOrg.myMissionDefinitionInfo.id);
                        
                        // set transfrom positino in the x-asis to take the camera to
                        cameraTransformTarget.x = missionOrg.gameObject.transform.position.x;
                        scrollToPosition = true;
                        
                        
                       
                    }
                }
            }
        }

        private void SetSelectionObjectToMission(string missionID)
        {
            // The loop does not stop at the first match, so if several sector objects return the
            // mission, the last one sets the selection.
            foreach (var orgs in campaignSectorOrgLists)
            {
                var missionOrg = orgs.GetMissionOrg(missionID);
                if (missionOrg != null)
                {
                    selectionObject.transform.position = missionOrg.gameObject.transform.position;
                    selectionObject.transform.up = missionOrg.gameObject.transform.up;
                    
                    // set transfrom positino in the x-asis to take the camera to
                    cameraTransformTarget.x = missionOrg.gameObject.transform.position.x;
                    scrollToPosition = true;
                }
            }
        }

        private void ScrollBasedOnTouchPos(Vector2 touchPosition)
        {
            // scroll the ocean surface and locator transform tooo
            if (lastTouchPosition != Vector2.zero)
            {
                // touchPosition + deltaTouchPos equals lastTouchPosition, so the second ray below
                // hits the world point under the previous frame's position.
                Vector2 deltaTouchPos = lastTouchPosition - touchPosition;
                    
                if(campaign3DViewCamera != null)
                {
                    Vector3 ogPoint = Vector3.zero;
                    Vector3 deltaPoint = Vector3.zero;
                    bool bothRaysHit = true;
                    // casting out from screen point into there 
                    RaycastHit hit;

                    Ray ray = campaign3DViewCamera.ScreenPointToRay(touchPosition);
                    if (Physics.Raycast(ray, out hit, Mathf.Infinity, campaign3dScrollLayerMask.value))
                    {
                        ogPoint = hit.point;
                    }
                    else
                    {
                        bothRaysHit = false;
                    }

                    ray = campaign3DViewCamera.ScreenPointToRay(touchPosition + deltaTouchPos);
                    if (Physics.Raycast(ray, out hit, Mathf.Infinity, campaign3dScrollLayerMask.value))
                    {
                        deltaPoint = hit.point;
                    }
                    else
                    {
                        bothRaysHit = false;
                    }
                        
                    // If either ray misses the scroll layer, this frame moves nothing, but
                    // lastTouchPosition is still updated below.
                    if (bothRaysHit)
                    {
                        // translate along WORLD WORLD WORLD
                            
                        var translationVector = deltaPoint - ogPoint;
                            
                        // attempt using cameraLocator transform
                        Vector3 translation = cameraLocator.transform.position;

                        translation.x += translationVector.x;
                        cameraLocator.transform.position = translation;

                        // Stopping the glide keeps UpdateCameraLocatorPosition from pulling the
                        // locator back toward an old target during a drag.
                        scrollToPosition = false;
                        
                    }
                }
                    


            }
            // Stored on every call, including the first frame and frames where a ray missed, so
            // the next delta is measured from here.
            lastTouchPosition = touchPosition;
        }
        
    }
}
