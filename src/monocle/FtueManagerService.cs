using System;
using System.Collections.Generic;
using jalvabex.prirovex.monocle.server.Requests;


namespace jalvabex.prirovex.monocle
{
	/// <summary>
	/// This class coordinates the First Time Use Experience
	/// </summary>
	public class FtueManagerService
	{
		private List<FtueSequenceStepConversation> missionConversations;
		private List<FtueSequenceData> ftueSequenceDatas = new List<FtueSequenceData>();
		private List<FtueProgressInfo> playerFtueProgress;
		
		
		private string currentFtueVariant;
		private int currentSequenceStepIndex;
		private FtuePhase currentPhase;
		private string currentPhaseVersionId;
		
		private FtueSequenceData currentSequence;
		private FtueSequenceData.TriggerNames lastUsedTrigger;
		private bool hasCurrentStepBeenUsed;
		private bool hasCurrentStepBeenShown;

		private bool isLevelUpPopupShowing;
		private bool isGuidingToMainMenu;	
		private bool isEnabled = true;

		[Inject]
		public RestartClientSignal restartClientSignal {get;set;}

		[Inject]
		public PlayerService playerService {get;set;}
		
		[Inject]
		public MonocleAssetsManagementService assetsMgtService {get;set;}

		[Inject]
		public CampaignsService campaignService {get;set;}

		[Inject]
		public FtueRulesService ftueRulesService {get;set;}

		[Inject]
		public jalvabex.prirovex.sharedcomponents.core.IServerService serverService {get;set;}
		
		[Inject]
		public ShowFtuePopupViewSignal<ShowFtuePopupViewSignalParams> showFtuePopupViewSignal {get;set;}

		[Inject]
		public HideAnyFtuePopupViewSignal hideAnyFtuePopupViewSignal {get;set;}

		[Inject]
		public MarkFtueSequenceCompleteSignal<MarkFtueSequenceCompleteParams> markFtueSequenceCompleteSignal {get;set;}

		[Inject]
		public MarkFtueSequenceStartedSignal<MarkFtueSequenceStartedParams> markFtueSequenceStartedSignal {get;set;}

		[Inject]
		public MarkFtueSequenceProgressSignal<MarkFtueSequenceProgressParams> markFtueSequenceProgressSignal {get;set;}

		[Inject]
		public ShowMissionConvoPopupViewSignal<FtueSequenceStepConversation,Action> showMissionConvoPopupViewSignal { get; set; }

		[Inject]
		public StartMissionSignal<StartMissionParams> startMissionSignal { get; set; }

		public void Initialize()
		{			
			// The enabled flag is stored per player ID, so one device keeps separate settings per
			// account; with no stored key the field keeps its default of true.
			string keyFtueEnabled = "FTUE_ENABLED" + playerService.GetPlayerID();
			if(UnityEngine.PlayerPrefs.HasKey(keyFtueEnabled))
			{
				isEnabled = UnityEngine.PlayerPrefs.GetInt(keyFtueEnabled)==1;
			}

			UnityEngine.Debug.Log("FtueManager:Initialize isEnabled:"+isEnabled);
		}

		public void SetupFtueData()
		{
			// Both lists are replaced by the out parameters; every later lookup by name reads the
			// lists filled here.
			assetsMgtService.GetAllFtueDataAssets(out missionConversations,out ftueSequenceDatas);

			List<FtuePhase> phases = ftueRulesService.GetFtuePhases();
			foreach( FtuePhase phase in phases)
			{
				FtuePhaseVersion version = phase.GetCurrentVersion();
				if(version!=null)
				{
					foreach(KeyValuePair<string,List<string>> variant in version.sequenceVariants)
					{
						foreach( string stepName in variant.Value)
						{
							// A step name with no matching data is only logged; later lookups for
							// that name return null and leave no current sequence.
							FtueSequenceData step = GetFtueSequenceData(stepName);
							if(step==null)
							{
								UnityEngine.Debug.LogWarning("FtueStepData missing step named "+stepName);
							}
						}
					}
				}
			}
		}

		public void SetFtueVariant(string variant)
		{
			// Data must be loaded before the sequence is resolved below, because
			// UpdateCurrentFtueSequence looks sequences up by name.
			SetupFtueData();

			// This might be called by DeltaDNA in order to try to set a variant
			if(String.IsNullOrEmpty(variant))
			{
				UnityEngine.Debug.LogWarning("Invalid FTUE variant name from DeltaDNA");
				currentFtueVariant = "default";
			}
			else
			{
				currentFtueVariant = variant;
			}

			// Handle data override from Editor Options Menu
			if(UnityEngine.PlayerPrefs.HasKey("FTUE_VARIANT_OVERRIDE_KEY"))
			{
				currentFtueVariant = UnityEngine.PlayerPrefs.GetString("FTUE_VARIANT_OVERRIDE_KEY");
			}
			
			UpdateCurrentFtueSequence();
		}

		public string GetFtueVariant()
		{
			return currentFtueVariant;
		}

		public void SetPlayerFtueProgress( List<FtueProgressInfo> ftueProgress)
		{
			// Initialize runs here so the per-player enabled flag is read once the player ID is
			// known.
			Initialize();

			playerFtueProgress = ftueProgress;
		}

		/// <summary>
		/// checks if there is any incomplete phase which status says it's being used for this user and return it
		/// </summary>
		/// <returns>The variant name from ftue progress.</returns>
		public string GetVariantNameFromFtueProgress()
		{
			if(playerFtueProgress!=null)
			{
				foreach(FtueProgressInfo status in playerFtueProgress)
				{
					// The first phase that is not complete for the current variant decides; phases
					// the variant does not contain count as complete.
					if(!IsPhaseCompleted(status.phaseID))
					{
						return status.variant;
					}
				}

				// When every phase is complete, the variant of the last progress entry is
				// returned; an empty list gives null.
				if(playerFtueProgress.Count>0)
				{
					return playerFtueProgress[playerFtueProgress.Count-1].variant;
				}
			}
			
			return null;
		}
		
		/// <summary>
		/// WARNING: Use this method only when all mission popups have been closed, and the player is seeing the commander's level up popup.
		/// </summary>
		/// <param name="isShowing">If set to <c>true</c> is showing.</param>
		public void LevelUpPopupIsShowing(bool isShowing)
		{
			isLevelUpPopupShowing = isShowing;
		}
		
		public void ClearFtueProgressInPlayerPrefs()
		{
			if(currentSequence!=null)
			{
				UnityEngine.PlayerPrefs.DeleteKey( MonocleGameConstants.GetFtueSequenceKey(playerService.GetPlayerID(),currentSequence.name));
			}
		}
		
		private void SaveFtueProgressToPlayerPrefs()
		{
			if(currentSequence!=null)
			{
				UnityEngine.PlayerPrefs.SetInt( MonocleGameConstants.GetFtueSequenceKey(playerService.GetPlayerID(),currentSequence.name), 1);
			}
		}
		
		private bool HasFtueProgressInPlayerPrefs()
		{
			if(currentSequence!=null)
			{
				return UnityEngine.PlayerPrefs.HasKey( MonocleGameConstants.GetFtueSequenceKey(playerService.GetPlayerID(),currentSequence.name));
			}
			
			return false;
		}

		public void UpdateFtueProgress(UpdateFtueProgressResponse resp)
		{
			// update the progress locally according to info on server
			FtueProgressInfo toRemove = null;
			// Throws if progress was never set. If no entry matches, Remove(null) changes nothing
			// and the new entry is simply appended, so each phase keeps one entry.
			foreach(FtueProgressInfo progress in playerFtueProgress)
			{
				if(progress.phaseID.Equals(resp.updatedProgress.phaseID))
				{
					toRemove = progress;
				}
			}

			playerFtueProgress.Remove(toRemove);
			playerFtueProgress.Add(resp.updatedProgress);
		}

		private FtueSequenceData GetFtueSequenceData(string name)
		{
			foreach( FtueSequenceData data in ftueSequenceDatas)
			{
				if(data.name.Equals(name))
				{
					return data;
				}
			}

			return null;
		}
		
		public void DebugCompleteCurrentFtuePhase()
		{
			if(currentPhase!=null)
			{
				FtuePhaseVersion phaseVersion = currentPhase.GetVersion( GetCurrentFtuePhaseVersionId());
				List<String> variantSequence = phaseVersion.GetVariantSequence( currentFtueVariant);

				MarkFtueSequenceCompleteParams parms = new MarkFtueSequenceCompleteParams();
				parms.successCallback = OnCompleteCommandFinished;
				parms.phase = currentPhase;
				// Marks the last sequence of the variant as complete, which the server treats as
				// finishing the whole phase.
				parms.sequence = GetFtueSequenceData( variantSequence[variantSequence.Count-1]);
				parms.failureCallback = OnCompleteCommandError;
				markFtueSequenceCompleteSignal.Dispatch(parms);
			}
		}

		public void DebugDisableFtue()
		{
			isEnabled = false;
			UnityEngine.PlayerPrefs.SetInt("FTUE_ENABLED"+playerService.GetPlayerID(),0);
		}

		/// <summary>
		/// Compare from playerFtueProgress
		/// </summary>
		/// <returns><c>true</c> if this instance has progress for current phase; otherwise, <c>false</c>.</returns>
		/// 
		private bool HasProgressForCurrentPhase()
		{
			if(currentPhase!=null)
			{
				foreach(FtueProgressInfo status in playerFtueProgress)
				{
					if(status.phaseID.Equals(currentPhase.id))
					{
						return true;
					}
				}
			}
			
			return false;
		}

		public void StartProgressForCurrentPhaseLocally()
		{
			if(currentPhase!=null)
			{
				FtueProgressInfo statusChange = new FtueProgressInfo();
				statusChange.phaseID = currentPhase.id;
				playerFtueProgress.Add(statusChange);
			}
		}
		
		public FtuePhase GetCurrentFtuePhase()
		{
			return currentPhase;
		}

		public string GetCurrentFtuePhaseVersionId()
		{
			return currentPhaseVersionId;
		}

		public FtueSequenceData GetCurrentFtueSequence ()
		{
			return currentSequence;
		}

		public int GetCurrentFtueSequenceStepIndex()
		{
			return currentSequenceStepIndex;			
		}

		private bool IsPhaseCompleted( string phaseID )
		{
			FtuePhase phase = ftueRulesService.GetFtuePhase( phaseID );
			if( phase == null )
			{
				return true; // phase no longer in rules, so should consider completed
			}
			FtuePhaseVersion phaseVersion = phase.GetCurrentVersion();
			
			// A null sequence list means the phase has no entry for this variant, so it is treated
			// as done and skipped.
			List<String> phaseVariant = phaseVersion.GetVariantSequence( currentFtueVariant );
			if( phaseVariant == null )
			{
				return true; // not found in current variant, so should consider completed
			}
			
			foreach(FtueProgressInfo status in playerFtueProgress)
			{
				if(status.phaseID.Equals(phaseID) && 
				   status.lastCompletedStep != null &&
				   phaseVariant.Count>0 &&
				   status.lastCompletedStep.Equals(phaseVariant[phaseVariant.Count-1]))
				{
					return true;
				}
			}

			return false;
		}

		private bool IsPhaseStarted( string phaseID )
		{
			foreach(FtueProgressInfo status in playerFtueProgress)
			{
				if(status.phaseID.Equals(phaseID))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Checks phases progress and fetches the current incomplete FTUE data
		/// </summary>
		private void UpdateCurrentFtueSequence()
		{
			// Resolution runs only when nothing is current; OnCompleteCommandFinished clears the
			// sequence before calling this again.
			if(currentSequence!=null)
			{
				return;
			}

			currentSequenceStepIndex = 0;

			// check if the player have some progress
			if(playerFtueProgress==null || playerFtueProgress.Count==0)
			{
				// we don't have any progress, so we just start from first phase
				FtuePhase firstPhase = ftueRulesService.GetFirstFtuePhase();
				if(firstPhase!=null)
				{
					FtuePhaseVersion version = firstPhase.GetCurrentVersion();
					// With no progress the first mandatory phase starts at its first sequence; an
					// empty variant list would throw on index 0.
					List<String> subPhase = version.GetVariantSequence(currentFtueVariant);

					// from the chosen option we fetch the first sequence data
					currentPhase = firstPhase;
					currentPhaseVersionId = firstPhase.currentVersion;
					currentSequence = GetFtueSequenceData(subPhase[0] );
					return;
				}
			}
			
			if(playerFtueProgress!=null)
			{
				// Each incomplete entry overwrites the current phase and sequence, so the last
				// matching entry in the list wins.
				foreach( FtueProgressInfo status in playerFtueProgress)
				{
					FtuePhase phase = ftueRulesService.GetFtuePhase( status.phaseID );
					if(phase==null)
					{
						UnityEngine.Debug.LogWarning("Failed to find Ftue Phase:"+status.phaseID);
						continue;
					}

					// The version the player started in is used rather than the current one, so
					// progress stays tied to the step names it was recorded against.
					FtuePhaseVersion phaseVersion = phase.GetVersion(status.version);					

					List<String> phaseVariant = phaseVersion.GetVariantSequence( currentFtueVariant );
					if( phaseVariant == null )
					{
						continue; // not found in current variant, so should consider completed
					}
					string goToSequenceStep = string.Empty;

					// progress is defined as lastCompletedStep, which means we have to check if that one is that particular
					// get the sequence to sequence that follows the last completed item
					if(status.lastCompletedStep==null)
					{
						goToSequenceStep = phaseVariant[0];
					}
					else{
						// check that current phase is not completed. if it is, then just skip to next
						if(IsPhaseCompleted(status.phaseID))
						{
							continue;
						}

						// If the last completed step is not found, goToSequenceStep stays empty
						// and the lookup yields no sequence.
						for(int i=0; i<phaseVariant.Count; i++)
						{
							if(phaseVariant[i].Equals(status.lastCompletedStep))
							{
								if( i==phaseVariant.Count-1)
								{
									currentSequence = null;
								}
								else
								{
									goToSequenceStep = phaseVariant[i+1];
									break;
								}
							}
						}
					}

					currentPhase = phase;
					currentPhaseVersionId = status.version;
					currentSequence = GetFtueSequenceData(goToSequenceStep);							
				}
			}

			// Have we done all phases with progress in playerfte progress.
			// then look in data if players progress can start some new phase, if so we configure sequence for that
			List<FtuePhase> phases = ftueRulesService.GetFtuePhases();
			// New phases start only when no progress entry produced a sequence, and only if their
			// start trigger equals the last trigger used; with several matches the last one wins.
			if(currentSequence==null && phases!=null)
			{
				foreach( FtuePhase phase in phases)
				{
					// check that phase is not started
					if( !IsPhaseCompleted(phase.id) &&
					    !IsPhaseStarted(phase.id))
					{
						FtuePhaseVersion phaseVersion = phase.GetCurrentVersion();

						if(phaseVersion.stepData.startTrigger.Equals(lastUsedTrigger.ToString()))
						{
							List<String> phaseVariant = phaseVersion.GetVariantSequence( currentFtueVariant );
							if(phaseVariant !=null &&
							   phaseVariant.Count>0)
							{
								currentSequence = GetFtueSequenceData(phaseVariant[0]);
								currentPhase = phase;
								currentPhaseVersionId = phase.currentVersion;
							}
						}
					}
				}
			}

			if(currentSequence!=null)
			{
				UnityEngine.Debug.Log("UpdateCurrentFtueSequence now on"+currentSequence.name+" step:"+currentSequenceStepIndex);
			}

			// A saved marker means this sequence finished before but the server may not have
			// recorded it, so completion is sent again. Both callbacks restart the client, so a
			// retry never continues locally.
			if(HasFtueProgressInPlayerPrefs())
			{
				UnityEngine.Debug.LogError("HasFtueProgressInPlayerPrefs, forcing end GetCurrentFtuePhase:"+GetCurrentFtuePhase().id+" GetCurrentFtueSequence:"+GetCurrentFtueSequence().name);
				MarkFtueSequenceCompleteParams parms = new MarkFtueSequenceCompleteParams();
				parms.phase = GetCurrentFtuePhase();
				parms.sequence = GetCurrentFtueSequence();
				parms.successCallback = OnCompleteCommandError;
				parms.failureCallback = OnCompleteCommandError;
				markFtueSequenceCompleteSignal.Dispatch(parms);
			}
		}

		public void GuidingToMainMenu(bool isGuiding)
		{
			isGuidingToMainMenu = isGuiding;
		}

		public FtueSequenceStepHighlight.HighlightElements GetHighlightedElement()
		{
			// Exceptional case. If isGuiding to backToMenu to display HUD, we highlight the HomeButton
			if(isGuidingToMainMenu)
			{
				return FtueSequenceStepHighlight.HighlightElements.Hud_HomeButton;
			}

			if(currentSequence!= null)
			{
				FtueSequenceDataStepped steppedSequence = currentSequence as FtueSequenceDataStepped;
				if(steppedSequence!=null)
				{
					// The step index can be past the end after the last step is used, so every
					// array read is guarded.
					if(currentSequenceStepIndex < steppedSequence.ftueSequenceSteps.Length)
					{
						FtueSequenceStepData seqStep = steppedSequence.ftueSequenceSteps[currentSequenceStepIndex];
						FtueSequenceStepHighlight stepHighlight = seqStep.ftueSequenceStep as FtueSequenceStepHighlight;						
						if(stepHighlight != null)
						{
							return stepHighlight.highlightElement;
						}
					}
				}

				FtueSequenceDataOnboarded onboardedSequenceData = currentSequence as FtueSequenceDataOnboarded;
				if(onboardedSequenceData!=null)
				{					
					// For onboarded sequences the step index is used as an index into the
					// onboarding rules.
					if(currentSequenceStepIndex < onboardedSequenceData.ftueSequenceOnboardingRules.Length)
					{
						FtueSequenceOnboardingRules onBoardingRule = onboardedSequenceData.ftueSequenceOnboardingRules[currentSequenceStepIndex];
						if(onBoardingRule!=null)
						{
							return onBoardingRule.highlightElement;
						}
					}
				}
			}

			return FtueSequenceStepHighlight.HighlightElements.None;
		}

		public void HandleHighlightedElementTriggered(FtueSequenceStepHighlight.HighlightElements highlightElement)
		{
			FtueSequenceDataStepped steppedSequence = currentSequence as FtueSequenceDataStepped;
			if(steppedSequence!=null)
			{					
				if(currentSequenceStepIndex < steppedSequence.ftueSequenceSteps.Length)
				{
					FtueSequenceStepData seqStep = steppedSequence.ftueSequenceSteps[currentSequenceStepIndex];
					FtueSequenceStepHighlight stepHighlight = seqStep.ftueSequenceStep as FtueSequenceStepHighlight;
					if(stepHighlight!=null)
					{
						// A step with highlight None accepts any highlighted element as its
						// completion.
						if (stepHighlight.highlightElement == highlightElement || stepHighlight.highlightElement == FtueSequenceStepHighlight.HighlightElements.None) 
						{
							SequenceStepUsed( steppedSequence, currentSequenceStepIndex);
						}
					}
				}
			}
		}

		public void SendLastTriggerForFtueAgain()
		{
			SendTriggerForFtue(lastUsedTrigger);
		}

		public void SendTriggerForFtue(FtueSequenceData.TriggerNames triggerName)
		{	
			if(!isEnabled)
			{
				return;
			}
			FtueSequenceDataStepped steppedSequenceData = currentSequence as FtueSequenceDataStepped;
			if(steppedSequenceData!=null)
			{
				if(currentSequenceStepIndex<steppedSequenceData.ftueSequenceSteps.Length)
				{
					FtueSequenceStepData seqStep = steppedSequenceData.ftueSequenceSteps[currentSequenceStepIndex];
					UnityEngine.Debug.Log("SendTriggerForFtue - triggerName:"+triggerName+ " currentStep:"+seqStep.ftueSequenceStep.name);
				}
			}

			// AnyNavigationEvent is the internal "advance" trigger and is not remembered, so
			// retries and completions reuse the real event.
			if(triggerName!=FtueSequenceData.TriggerNames.AnyNavigationEvent)
			{
				lastUsedTrigger = triggerName;
			}

			// close any ftue popup, in case of the missionIntroFTUE case.
			hideAnyFtuePopupViewSignal.Dispatch();
			
			// Entering settings only resets the shown flag so the timed step after it can show
			// again; no sequence is resolved.
			if(triggerName==FtueSequenceData.TriggerNames.SettingsViewEntered)
			{
				hasCurrentStepBeenShown = false;
				//special case of settings
				// We want to display a first "settings" FTUE, then another one with timed trigger.
				// so let's "reset" in a case the player goes "before" the trigger.
				return;
			}
			else if(hasCurrentStepBeenShown && !hasCurrentStepBeenUsed)
			{
				if(steppedSequenceData!=null)
				{					
					if(currentSequenceStepIndex < steppedSequenceData.ftueSequenceSteps.Length)
					{
						FtueSequenceStepData seqStep = steppedSequenceData.ftueSequenceSteps[currentSequenceStepIndex];
						FtueSequenceStepHighlight stepHighlight = seqStep.ftueSequenceStep as FtueSequenceStepHighlight;
						if(stepHighlight!=null)
						{
							// A shown step with no highlight element is completed by the next
							// trigger of any kind.
							if(stepHighlight.highlightElement==FtueSequenceStepHighlight.HighlightElements.None)
							{
								// if player progress goes to next step and we already showed this step, we mark the step as used to let player go to next step.
								SequenceStepUsed( steppedSequenceData, currentSequenceStepIndex );
							}
						}
					}
				}
			}

			// Resolve currentSequenceData
			UpdateCurrentFtueSequence();

			// check if the trigger makes current step to display 
			steppedSequenceData = currentSequence as FtueSequenceDataStepped;
			if( steppedSequenceData!=null)
			{
				if(currentSequenceStepIndex<steppedSequenceData.ftueSequenceSteps.Length)
				{
					FtueSequenceStepData currentStepData = steppedSequenceData.ftueSequenceSteps[currentSequenceStepIndex];
					// A step waits for its own start trigger; Automatic means it can start on any
					// trigger.
					if( currentStepData.triggerToStart!=FtueSequenceData.TriggerNames.Automatic && 
					    currentStepData.triggerToStart != triggerName )
					{
						UnityEngine.Debug.Log("triggerName:"+triggerName+ " currentSequence:"+currentSequence.name+" currentStepData:"+currentStepData.ftueSequenceStep.name+" looking for trigger:"+currentStepData.triggerToStart);
						if(currentStepData.triggerToStart == FtueSequenceData.TriggerNames.MainMenuEntered)
						{
							ShowGuideBackToMainMenu();
						}
						return;
					}

					// sanity check: is current player progress in this phase?
					if(HasProgressForCurrentPhase())
					{
						// either sequence was already started and we are displaying steps
						if( !hasCurrentStepBeenShown )
						{
							ShowCurrentSequenceStep(triggerName);
						}
					}
					else
					{
						// we create progress first
						StartProgressForCurrentPhaseLocally();
						//remove latest sequence completion if was saved in player prefs
						ClearFtueProgressInPlayerPrefs();
						
						MarkFtueSequenceStartedParams parms = new MarkFtueSequenceStartedParams();
						parms.callback = ()=>{ ShowCurrentSequenceStep(triggerName); };
						markFtueSequenceStartedSignal.Dispatch(parms);
					}
				}
			}
			else
			{
				FtueSequenceDataOnboarded onboardedSequenceData = currentSequence as FtueSequenceDataOnboarded;
				if(onboardedSequenceData!=null)
				{
					// first check if the sequence should end
					if(hasCurrentStepBeenShown &&
					   (onboardedSequenceData.triggerToComplete==triggerName ||
					 	onboardedSequenceData.triggerToComplete==FtueSequenceData.TriggerNames.AnyNavigationEvent))
					{
						SaveFtueProgressToPlayerPrefs();
						MarkFtueSequenceCompleteParams parms = new MarkFtueSequenceCompleteParams();
						parms.phase = GetCurrentFtuePhase();
						parms.sequence = GetCurrentFtueSequence();
						parms.successCallback = OnCompleteCommandFinished;
						parms.failureCallback = OnCompleteCommandError;
						markFtueSequenceCompleteSignal.Dispatch(parms);
					}

					if(HasProgressForCurrentPhase())
					{
						ShowCurrentOnboardedStep(triggerName);
					}
					else
					{
						// we create progress first
						StartProgressForCurrentPhaseLocally();
						
						MarkFtueSequenceStartedParams parms = new MarkFtueSequenceStartedParams();
						parms.callback = ()=>{ ShowCurrentOnboardedStep(triggerName); };
						markFtueSequenceStartedSignal.Dispatch(parms);
					}
				}
			}
		}

		private void ShowCurrentOnboardedStep(FtueSequenceData.TriggerNames triggerName)
		{
			FtueSequenceDataOnboarded sequenceData = currentSequence as FtueSequenceDataOnboarded;
			// Only the first rule whose trigger matches is shown; a trigger matching no rule
			// leaves the shown flag unchanged.
			foreach(FtueSequenceOnboardingRules onboardingRule in sequenceData.ftueSequenceOnboardingRules)
			{
				// check if it is the matching trigger
				if( onboardingRule.triggerToShow == triggerName)
				{
					ShowFtuePopupViewSignalParams signalParams = new ShowFtuePopupViewSignalParams();
					signalParams.ftueSequenceData = sequenceData;
					signalParams.onboardingRuleToShow = onboardingRule;
					showFtuePopupViewSignal.Dispatch(signalParams);
					hasCurrentStepBeenShown = true;
					return;
				}
			}
		}
		
		/// <summary>
		/// Shows the view telling the player to go back to the main menu.
		/// </summary>
		private void ShowGuideBackToMainMenu()
		{
			// No guide popup is opened while the level-up popup is on screen, so the two do not
			// overlap.
			if(!isLevelUpPopupShowing)
			{
                var signalParams = new ShowFtuePopupViewSignalParams();
				// A null sequence tells the popup view to show the back-to-main-menu guide.
				signalParams.ftueSequenceData = null;
				showFtuePopupViewSignal.Dispatch(signalParams);
			}
		}

		public void ServerActionTriggered()
		{
			if(!isEnabled)
			{
				return;
			}
			
			if( !IsInMandatoryFlowPhase() )
			{
				return;
			}

			if(currentSequence!=null)
			{
				// Outside a mandatory phase nothing is saved; inside it, the marker makes the next
				// resolution resend completion for this sequence.
				SaveFtueProgressToPlayerPrefs();
			}
		}
		
		private void ShowCurrentSequenceStep(FtueSequenceData.TriggerNames triggerName)
		{
			hasCurrentStepBeenUsed = false;
			hasCurrentStepBeenShown = true;
			
			FtueSequenceDataStepped steppedSequence = currentSequence as FtueSequenceDataStepped;

			if(steppedSequence==null)
			{
				UnityEngine.Debug.LogError("ResolveSequenceStep steppedSequence == null");
				return;
			}

			if(currentSequenceStepIndex < steppedSequence.ftueSequenceSteps.Length)
			{
				FtueSequenceStepData seqStep = steppedSequence.ftueSequenceSteps[currentSequenceStepIndex];
				
				if(seqStep.ftueSequenceStep.UsesFtuePopupView())
				{					
					ShowFtuePopupViewSignalParams parms = new ShowFtuePopupViewSignalParams();
					parms.ftueSequenceData = currentSequence;
					parms.trigger = triggerName;
					parms.sequenceStep = currentSequenceStepIndex;
					showFtuePopupViewSignal.Dispatch(parms);
				}
				else
				{
					FtueSequenceStepBattle battleStep = seqStep.ftueSequenceStep as FtueSequenceStepBattle;
					if(battleStep!=null)
					{						
						StartMissionParams parms = new StartMissionParams();
						// The mission uses every card the player owns as its characters.
						parms.missionInfo = campaignService.GetMissionInfo(battleStep.missionId);
						parms.preventPlayerTag = battleStep.preventPlayerTag;
						parms.hideWaveAndEnvironmentData = battleStep.hideWaveAndEnvironmentData;
						parms.charactersUsed = new List<String>();
						
						var playerCards = playerService.GetCardList();
						
						foreach (var cardInfo in playerCards)
						{
							parms.charactersUsed.Add(cardInfo.cardDefinitionID);
						}
						
						startMissionSignal.Dispatch(parms);
						
						// A battle step counts as used as soon as the mission starts, so the
						// sequence moves on without waiting for the result.
						SequenceStepUsed( steppedSequence, currentSequenceStepIndex );
					}
				}
			}
		}
		
		public void SequenceStepUsed(FtueSequenceDataStepped ftueSequence, int stepIndex)
		{			
			// make sure this ftue sequence matches the current since it could be called from a sequence that has been canceled.
			if(currentSequence!=ftueSequence)
			{
				return;
			}

			if(currentSequenceStepIndex!=stepIndex)
			{
				return; // sanity check
			}
			
			if(!hasCurrentStepBeenShown)
			{
				UnityEngine.Debug.LogWarning("SequenceStepUsed cannot progress until current step has been shown");
				// keep current subPhase and subPhaseStep
				return; // sanity check
			}

			hasCurrentStepBeenUsed = true;
			hasCurrentStepBeenShown = false;
			// advance
			currentSequenceStepIndex++;

			// sync player progress with server
			MarkFtueSequenceProgressParams parms = new MarkFtueSequenceProgressParams();
			parms.phase = GetCurrentFtuePhase().id;
			parms.variant = GetFtueVariant();
			parms.step =  GetCurrentFtueSequence().name;
			// The index sent is the step just used, before the increment above.
			parms.stepIndex = stepIndex;
			markFtueSequenceProgressSignal.Dispatch(parms);
			
			// If we're done with the sequence, let's see if there is another one for this
			if(currentSequenceStepIndex >= ftueSequence.ftueSequenceSteps.Length)
			{
				UnityEngine.Debug.Log("SequenceStepUsed finished sequence "+currentSequence.name);

				// The marker is saved before the server call so a failure or restart resends
				// completion on the next resolution.
				SaveFtueProgressToPlayerPrefs();

				// sync player progress with server
				MarkFtueSequenceCompleteParams completeParms = new MarkFtueSequenceCompleteParams();
                completeParms.phase = GetCurrentFtuePhase();
                completeParms.sequence = GetCurrentFtueSequence();
                completeParms.successCallback = OnCompleteCommandFinished;
                completeParms.failureCallback = OnCompleteCommandError;
				markFtueSequenceCompleteSignal.Dispatch(completeParms);
			}
			else
			{
				FtueSequenceDataStepped steppedSequenceData = currentSequence as FtueSequenceDataStepped;
				if(steppedSequenceData!=null)
				{
					FtueSequenceStepData seqStep = steppedSequenceData.ftueSequenceSteps[currentSequenceStepIndex];
					UnityEngine.Debug.Log("SequenceStepUsed - sequence:"+currentSequence.name+" currentStep:"+seqStep.ftueSequenceStep.name);
				}
				
				// goto next step
				SendTriggerForFtue(FtueSequenceData.TriggerNames.AnyNavigationEvent);
			}
		}		
		
		public bool IsInMandatoryFlowPhase()
		{
			if(!isEnabled)
			{
				return false;
			}
			
			if(currentPhase!=null)
			{
				return currentPhase.IsMandatoryFlow();
			}

			return false;
		}
		
		/// <summary>
		/// Warning: Returns true if there are any FTUE steps whatsoever to do.
		/// </summary>
		/// <returns><c>true</c>, if any phase was currented, <c>false</c> otherwise.</returns>
		public bool IsInAnyPhase()
		{
			if(!isEnabled)
			{
				return false;
			}
			
			if(currentPhase!=null)
			{
				return true;
			}

			// No progress at all counts as being in the tutorial, since the first phase has not
			// started yet.
			if(playerFtueProgress==null || playerFtueProgress.Count<=0)
			{
				return true;
			}
			
			return false;
		}
		
		// Update/Marking on server of FTUE progress failed
		private void OnCompleteCommandError()
		{
			// A failed server update restarts the client, and local progress is then rebuilt from
			// server data.
			restartClientSignal.Dispatch();
		}

		private void OnCompleteCommandFinished() 
		{
			// State is cleared before resolving, because UpdateCurrentFtueSequence does nothing
			// while a sequence is current.
			currentPhase = null;
			currentSequence = null;
			currentSequenceStepIndex = 0;
					
			hasCurrentStepBeenShown = false;

			UpdateCurrentFtueSequence(); // check if next phase starts automatically from this trigger

			// Several sequences can share one trigger, so the last trigger is replayed to start
			// the next one.
			SendTriggerForFtue(lastUsedTrigger); // Sometimes there are more than one sequence tied to say trigger HqEntered
			// re-check if it should be triggered again
		}

		/// <summary>
		/// Shows the mission conversation.
		/// </summary>
		/// <param name="missionCoversation">Mission coversation.</param> could be prefixed with s stageID to limit its usage to a particular stage
		/// <param name="callback">Callback to invoke when over.</param>
		public void ShowMissionConversation(string missionCoversation, Action callback)
		{
			for(int i=0; i<missionConversations.Count; i++)
			{
				FtueSequenceStepConversation convObj = missionConversations[i];
				// Matching is by prefix, so the first conversation in list order whose name starts
				// with the key is used.
				if( convObj!= null && convObj.name.StartsWith(missionCoversation))
				{
					showMissionConvoPopupViewSignal.Dispatch(convObj, callback);
					return;
				}
			}
			
			UnityEngine.Debug.LogWarning("Failed to find missionCoversation:"+missionCoversation);
            // The callback still runs when no conversation is found, so the caller's flow never
            // stalls.
            callback();
		}
	}
}
