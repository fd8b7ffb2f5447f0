/*
 * A Unity view that shows or hides its game object and swaps the sprite on one Image between two
 * main-menu backgrounds, chosen by an integer index.
 */
using strange.extensions.mediation.impl;
using UnityEngine;
using UnityEngine.UI;

namespace jalvabex.prirovex.monocle
{
	public class BackgroundView : View
	{
		public Sprite mainMenuBkg1;
		public Sprite mainMenuBkg2;

		public Image backgroundImage;
		
		protected override void Awake()
		{
			base.Awake();
		}

		void Update()
		{	
		}

		public virtual void Init()
		{
		}
		
		/// <summary>
		/// Index 1 picks the first sprite, any larger index picks the second, and zero or below
		/// hides the view.
		/// </summary>
		public void Show(int index)
		{
			if(index > 0)
			{
				gameObject.SetActive(true);
			
				if(index == 1)
				{
					UseBackground1();
				}
				else
				{
					UseBackground2();
				}
			}
			else
			{
				gameObject.SetActive(false);
			}
		}
		
		public void Hide()
		{
            gameObject.SetActive(false);
		}

		void UseBackground1()
		{
			backgroundImage.sprite = mainMenuBkg1;
		}

		void UseBackground2()
		{
			backgroundImage.sprite = mainMenuBkg2;
		}
	}
}
