/*
 * Drives one tag (swap) button in combat for a single combat card. SetTagButtonCharacter fills in
 * the name, headshot, cooldown skill slots, swap label and segmented bar, or hides the button when
 * given no card. Unity calls Update every frame, which runs Refresh. Refresh pushes the card state
 * to the bar once more after each assignment, then works out whether swapping is allowed right
 * now. It restyles the button only when that answer changes, tracked in buttonEnabled.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using TMPro;
using jalvabex.prirovex.monocle.combat;
using jalvabex.prirovex.sharedcomponents.core;

namespace jalvabex.prirovex.monocle
{
  public class TagButtonOrg : MonoBehaviour
  {
    [SerializeField] public Button button;
    [SerializeField] public Image background;
    [SerializeField] public Image characterHeadshot;
    [SerializeField] public TMP_Text characterNameLabel;
    [SerializeField] public Image tagArrows;
    [SerializeField] public GameObject skillsCooldownPanel;
    [SerializeField] public TagButtonSkillOrg[] skillOrgs;
    [SerializeField] public TMP_Text swapTextLabel;
    [SerializeField] public SegmentedBarOrg bars;

    CombatCardState currentCombatCardState;
    bool needsPopulation;
    /// <summary>
    /// Mirrors the interactable state last applied by Refresh; starts true so a first disallowed
    /// frame triggers the greying branch.
    /// </summary>
    bool buttonEnabled = true;

    public void SetTagButtonCharacter(MonocleAssetsManagementService assetsMgtService, CombatCardState cardState)
    {
      this.currentCombatCardState = cardState;
      // Set even for a null card, but Refresh ignores it until a card is present.
      needsPopulation = true;
      if (currentCombatCardState != null)
      {
        gameObject.SetActive(true);

        if (characterNameLabel != null)
          characterNameLabel.text = currentCombatCardState.cardDefinitionInfo.cardDefinitionID;

        Sprite icon = assetsMgtService.GetIcon(currentCombatCardState.cardDefinitionInfo.cardDefinitionID);
        if (icon != null)
          characterHeadshot.sprite = icon;

        // Reapplies the current enabled state so a newly assigned card matches the button's
        // existing look.
        button.interactable = buttonEnabled;

        // Only show skills that are Manual type (have cooldowns) and unlocked
        List<Skill> skillsList = currentCombatCardState.GetWholeSkillsList();
        // Counts qualifying skills rather than filled slots, and keeps counting past
        // skillOrgs.Length. With 3 slots and 2 qualifying skills, slots 0 and 1 are populated and
        // the loop below hides slot 2; with 5 qualifying skills, all 3 are filled, the extra
        // skills are dropped and the hide loop runs zero times.
        int displayIndex = 0;
        for (int i = 0; i < skillsList.Count; i++)
        {
          Skill skill = skillsList[i];
          // The cooldown is read at the skill's current level and must be above zero.
          if (skill.IsManualType() && skill.IsSkillUnlocked() && skill.GetCooldownAmount(skill.GetSkillLevel()) > 0)
          {
            if (skillOrgs != null && displayIndex < skillOrgs.Length)
            {
              skillOrgs[displayIndex].gameObject.SetActive(true);
              skillOrgs[displayIndex].Populate(assetsMgtService, currentCombatCardState, skill);
            }
            displayIndex++;
          }
        }
        // Hide unused skill slots
        if (skillOrgs != null)
        {
          for (int i = displayIndex; i < skillOrgs.Length; i++)
          {
            skillOrgs[i].gameObject.SetActive(false);
          }
        }

        if (swapTextLabel != null)
          swapTextLabel.text = LocalizationManager.GetInstance().GetString("kLang_Battle.SwapButton");

        bars.SetCardState(currentCombatCardState);
      }
      else
      {
        gameObject.SetActive(false);
      }
    }

    public void Update() 
    {
      Refresh();
    }

    public void Refresh()
    {
      if (currentCombatCardState != null)
      {
        if (needsPopulation)
        {
          bars.SetCardState(currentCombatCardState);
          // Cleared after one resend so the bar is not reset on every frame.
          needsPopulation = false;
        }

        // Enemy-owned cards skip all three checks and stay enabled.
        bool enableButton = true;
        if (currentCombatCardState.cardOwner == CombatCardState.CardOwnerTypes.Player)
        {
          // Only swap while waiting for a skill and target to be picked
          if (currentCombatCardState.GetCombatManager().GetActiveCombatantState() != CombatManager.ActiveCombatantStates.WaitForSelectSkillAndTarget)
            enableButton = false;

          // Don't swap when enemy played a card
          if (currentCombatCardState.GetCombatManager().GetOwnerOfActiveCombatant() == CombatCardState.CardOwnerTypes.Enemy)
            enableButton = false;

          // Don't swap to someone who can't leave the tag area
          if (!currentCombatCardState.canLeaveTagArea)
            enableButton = false;
        }

        // Only transitions are applied. For example, if the button is enabled and enableButton
        // turns false, it greys the images, hides the arrows and shrinks the swap label to 80%. A
        // later true reverses exactly those changes.
        if(!buttonEnabled)
        {
          if (enableButton)
          {
            buttonEnabled = true;
            button.interactable = true; 
            if (background != null) background.color = Color.white;
            characterHeadshot.color = Color.white;
            if(tagArrows != null)
              tagArrows.gameObject.SetActive(true);
            if(swapTextLabel != null)
            {
              swapTextLabel.transform.localScale = Vector3.one;
              swapTextLabel.color = Color.white;
            }
          }
        }
        else 
        {
          if (!enableButton)
          {
            buttonEnabled = false;
            button.interactable = false; 
            if (background != null) background.color = Color.grey;
            characterHeadshot.color = Color.gray;
            if(tagArrows != null)
              tagArrows.gameObject.SetActive(false);
            if(swapTextLabel != null)
            {
              swapTextLabel.transform.localScale = Vector3.one * 0.8f;
              swapTextLabel.color = Color.gray;
            }
          }
        }
      }
    }
  }
}
