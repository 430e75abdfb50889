/*
 * Fills one candidate card on the hero choice panel from an NpcEntity (name, hp, star sprites
 * graded by talent and a head icon built from sprite names) and passes a click on the card to the
 * parent ChooseNpcPanel.
 */
using System.Collections.Generic;
using UnityEngine;

public class ChooseNpcObj : MonoBehaviour
{
	public NpcEntity owner;
	public UILabel nameLabel;
	public UILabel hpLabel;
	public List<UISprite> stars;

	public UISprite headicon_bg;
	public UISprite headicon_hear;
	public UISprite headicon_mouse;

	public void  InitObj (NpcEntity owner)
	{
		this.owner = owner;
		nameLabel.text = owner.name;
		for (int i = 0; i < stars.Count; i++)
		{
			stars[i].gameObject.SetActive(true);
			// Each star's thresholds rise by 10 per index. For example, talent 65 gives stars 0
			// and 1 the middle sprite (65 ≥ 50, 65 ≥ 60) and star 2 the basic one (65 ≥ 20). A
			// star is hidden only when talent is below i * 10.
			if (owner.talent >= 100 + i * 10)
			{
				stars[i].spriteName = "icon_xingji3";
			}
			else if (owner.talent >= 50 + i * 10)
			{
				stars[i].spriteName = "icon_xingji2";
			}
			else if (owner.talent >= 0 + i * 10)
			{
				stars[i].spriteName = "icon_xingji";
			}
			else
			{
				stars[i].gameObject.SetActive(false);
			}
		}
		hpLabel.text = owner.hp.ToString();

		ShowHeadIcon();
	}

	public void ShowHeadIcon()
	{
		headicon_bg.color = owner.backColor;
		headicon_hear.spriteName = "HeadIcon_" + (owner.isman ? "b" : "g") + owner.hearid;
		headicon_hear.color = owner.hearColor;
		headicon_mouse.spriteName = "HeadIcon_m" + owner.mouseid;
	}

	void OnClick()
	{
		GetComponentInParent<ChooseNpcPanel>().ClickObj(owner);
	}
}
