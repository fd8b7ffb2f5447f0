/*
 * Animates a level, XP and power readout toward new values over several frames. PopulateValues
 * sets a starting point with no animation. Either AnimateValues overload then sets targets and
 * turns animation on, and Update advances it each frame by moving the shown XP and redrawing
 * through PopulateLabels. When the level changes, the XP runs up or down until it crosses the
 * current level's boundary, then the shown level jumps to the target and the XP finishes toward
 * targetXP. The card state passed in is shared, and power lookups write level and XP into it.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace jalvabex.prirovex.monocle
{
	public class AnimatedXPBarOrg : MonoBehaviour
	{
		public TMP_Text levelValueLabel;
		public TMP_Text xpValueLabel;
		public Image xpFillImage;
		public TMP_Text powerValueLabel;

		/// <summary>
		/// This is the XP moved per second per shown level: the step in Update is deltaTime times
		/// this times levelShown, so a 0.02 s frame at level 5 with the default 40 moves 4 XP.
		/// </summary>
		public float xpFillScalar = 40f;

		private int maxLevel = 0;
		private int levelShown = 0;
		private int targetLevel = 0;

		private int maxXpShown = 0;
		private float xpShown = 0f;
		private int targetXP = 0;

		private int powerShown = 0;
		private int targetPower = 0;

		private CardRulesService cardRulesService = null;
		private CardStateInfo cardStateInfo = null;

		private bool shouldAnimate = false;

		/// <summary>
		/// Sets shown and target values equal so nothing animates, and stores the rules service
		/// that every XP lookup uses; call it before either AnimateValues overload.
		/// </summary>
		public void PopulateValues(int lvl, int maxLvl, int newXPValue, CardStateInfo csi, CardRulesService crs)
		{
			cardRulesService = crs;
			cardStateInfo = csi;
			maxLevel = maxLvl;

			levelShown = lvl;
			targetLevel = lvl;

			xpShown = newXPValue;
			targetXP = newXPValue;

			powerShown = this.GetRatingForLevel(lvl);
			targetPower = powerShown;

			this.PopulateLabels();

			shouldAnimate = false;
		}

		public void AnimateValues(int lvl, CardStateInfo csi)
		{
			cardStateInfo = csi;

			targetXP = this.GetXPForLevel(lvl);

			targetLevel = lvl;

			targetPower = this.GetRatingForLevel(lvl);

			this.PopulateLabels();

			shouldAnimate = true;
		}

		protected int GetXPForLevel(int lvl)
		{
			return cardRulesService.GetXPForLevel(lvl);
		}

		/// <summary>
		/// Gives the rating as if the card sat at the start of lvl, by setting its level and XP
		/// first; with no card state it returns 0.
		/// </summary>
		protected int GetRatingForLevel(int lvl)
		{
			if (cardStateInfo != null)
			{
				cardStateInfo.level = lvl;
				cardStateInfo.xp = this.GetXPForLevel(lvl);

				return cardStateInfo.GetRatingWithEquipment();
			}

			return 0;
		}

		public void AnimateValues(int lvl, int newXPValue, CardStateInfo csi)
		{
			cardStateInfo = csi;

			targetXP = newXPValue;
			targetLevel = lvl;
			targetPower = this.GetRatingForLevel(lvl);

			this.PopulateLabels();

			shouldAnimate = true;
		}

		protected void PopulateLabels()
		{
			levelValueLabel.text = levelShown.ToString("N0");

			if (levelShown >= maxLevel)
			{
				xpValueLabel.text = "MAX";
				xpFillImage.fillAmount = 1.0f;
			}
			else
			{
				// XP is shown relative to the current level: with level 3 starting at 100 and
				// level 4 at 250, an xpShown of 160 reads 60/150 and fills 0.4.
				int minXP = GetXPForLevel(levelShown);
				int maxXP = GetXPForLevel(levelShown + 1) - minXP;
				int scaledXP = (int)xpShown - minXP;

				xpValueLabel.text = scaledXP + "/" + maxXP;
				xpFillImage.fillAmount = (float)scaledXP / maxXP;
			}

			powerValueLabel.text = powerShown.ToString("N0");
		}

		private void Update()
		{
			if (shouldAnimate == true)
			{
				float rateScaledToLevel = Time.deltaTime * xpFillScalar * levelShown;

				if (levelShown < targetLevel)
				{
					xpShown = xpShown + rateScaledToLevel;

					// Crossing the next threshold jumps straight to targetLevel at its starting
					// XP, skipping any levels between; later frames take the else branch toward
					// targetXP.
					if (xpShown >= GetXPForLevel(levelShown + 1))
					{
						levelShown = targetLevel;
						xpShown = GetXPForLevel(levelShown);
					}
				}
				else if (levelShown > targetLevel)
				{
					xpShown = xpShown - rateScaledToLevel;

					if (xpShown < GetXPForLevel(levelShown))
					{
						levelShown = targetLevel;
						xpShown = GetXPForLevel(levelShown);
					}
				}
				else
				{
					// MoveTowards returns targetXP exactly once it is within one step, so the
					// equality test below ends the animation; power only changes here, once the
					// levels match.
					xpShown = Mathf.MoveTowards(xpShown, (float)targetXP, rateScaledToLevel);
					powerShown = targetPower;

					if (xpShown == targetXP)
					{
						shouldAnimate = false;
					}
				}

				this.PopulateLabels();
			}
		}
	}
}
