/*
 * Shows a popup with one NPC's details, pausing the game while it is open and resuming on close.
 * OpenPanel fills every field from the NpcEntity each time and stores the owner and tag list. The
 * tag buttons and the destroy action read that stored state. The destroy button, where one exists,
 * appears only for heroes still in the player's group.
 */
using System.Collections.Generic;
using UnityEngine;

public class NpcInfoPanel : MonoBehaviour
{
    public TweenScale tweenScale;
    public TweenAlpha tweenAlpha;

    public UISprite headicon_bg;
    public UISprite headicon_hear;
    public UISprite headicon_mouse;
    public UILabel levelLabel;
    public UILabel nameLabel;
    public UILabel hpLabel;
    public List<UISprite> stars;


    public GameObject hpObj;
    public UILabel workTimeLabel;

    public UILabel tagLabel;
    public GameObject tagobj;

    public UILabel tag2Label;
    public GameObject tag2obj;

    public UILabel tagdesLabel;
    public GameObject tagdesObj;

    public UILabel npcdesLabel;

    public UILabel exeEventLabel;
    public UILabel eventRateLabel;
    public UILabel maxEventLabel;

    List<Excel2Json.TagConfig> tagConfigs = new List<Excel2Json.TagConfig>();

    public List<GameObject> fameObjs;
    public List<UILabel> fameLabels;

    NpcEntity owner;

	public GameObject destoryObj;
	public void OpenPanel(NpcEntity owner)
    {
		tweenScale.ResetToBeginning();
		tweenScale.PlayForward();
		tweenAlpha.ResetToBeginning();
		tweenAlpha.PlayForward();

		gameObject.SetActive(true);
        GameControler.Instance.isStop = true;
        this.owner = owner;
        if (destoryObj != null)
        {
			destoryObj.SetActive(GameControler.Instance.playerGourp.npcMap.Contains(owner));
		}

        tagdesObj.SetActive(false);
		// Tag id 36 hides the level. Otherwise, a positive group bonus is appended for heroes
		// still in their group, so level 5 with bonus 2 reads "LV.5 + 2".
		levelLabel.text = owner.tagid == 36 ? "LV.???" : "LV." + owner._level.ToString()+ ((owner.groupEntity.npcMap.Contains(owner)&& owner.groupEntity.GetAddLevelValue(owner) > 0) ? " + " + owner.groupEntity.GetAddLevelValue(owner) : "");
        // With hp 0 or less, the hp row is hidden and the startTime~endTime span is shown instead.
        if (owner.hp > 0)
        {
			hpObj.SetActive(true);
			hpLabel.text = owner.hp.ToString();
            workTimeLabel.text = "";
        }
        else
        {
			hpObj.SetActive(false);
			workTimeLabel.text = GlobleHelper.ToTimeSimString(this.owner.startTime) + "~" + GlobleHelper.ToTimeSimString(this.owner.endTime);
		}

		// Tags are gathered in the order tagid, workTagid, raceTagid, and only the first two get
		// buttons. ClickTag and ClickTag2 read indexes 0 and 1, so each works only while its
		// button is shown.
		tagConfigs.Clear();
		if (owner.tagid != 0)
		{
			tagConfigs.Add(owner.tagconfig);
		}
		if(owner.workTagid != 0)
        {
			tagConfigs.Add(owner.worktagconfig);
		}
		if(owner.raceTagid!=0)
        {
			tagConfigs.Add(owner.racetagconfig);
		}
		if (tagConfigs.Count == 0)
		{
			tagobj.SetActive(false);
			tag2obj.SetActive(false);
		}
		else
		{
			tagobj.SetActive(true);
			tagLabel.text = tagConfigs[0].name;
			if (tagConfigs.Count > 1)
			{
				tag2obj.SetActive(true);
				tag2Label.text = tagConfigs[1].name;
			}
			else
			{
				tag2obj.SetActive(false);
			}
		}

		nameLabel.text = owner.name;
        GlobleHelper.SetStar(owner, stars);
        ShowHeadIcon();

        npcdesLabel.text = "";
		// Without a race tag, the text falls back to a fixed ordinary-human line.
		if (this.owner.raceTagid > 0)
			npcdesLabel.text += owner.racetagconfig.descStr + "\n";
        else
			npcdesLabel.text += "普通人类" + "\n";
		if (this.owner.tagid > 0)
            npcdesLabel.text += owner.tagconfig.descStr + "\n";
        if (this.owner.workTagid > 0)
            npcdesLabel.text += owner.worktagconfig.descStr + "\n";
        exeEventLabel.text = owner.passEventCount + "/" + owner.eventCount;
        eventRateLabel.text = owner.eventRate + "%";
        // Rates of 20 or less show red, 80 or more show green, and anything in between shows
        // white.
        if (owner.eventRate <= 20)
        {
            eventRateLabel.color = Color.red;
        }
        else if (owner.eventRate >= 80)
        {
            eventRateLabel.color = Color.green;
        }
        else
        {
            eventRateLabel.color = Color.white;
        }
        // Only tiers 0 to 3 are shown here, and each is hidden while its value is 0.
        for (int i = 0; i < 4; i++)
        {
            if (owner.fames[i] > 0)
            {
                fameObjs[i].SetActive(true);
                fameLabels[i].text = owner.fames[i].ToString();
            }
            else
            {
                fameObjs[i].SetActive(false);
            }
        }
        // A maxEventLevel of 0 leaves the line blank.
        maxEventLabel.text = owner.maxEventLevel == 0 ? "" : owner.maxEventName + "LV." + owner.maxEventLevel;
    }
    public void ShowHeadIcon()
    {
        // Uses indexed sprite names, unlike ChooseNpcObj's tinted sprites. For example,
        // backColorid 3 and a male with hearid 2 and hearColorid 1 give BG_03 and B02_01.
        headicon_bg.spriteName = "BG_0" + owner.backColorid;
        headicon_hear.spriteName = (owner.isman ? "B0" : "G0") + owner.hearid + "_0" + owner.hearColorid;
        headicon_mouse.spriteName = "HeadIcon_m" + owner.mouseid;
    }

    public void ClosePanel()
    {
        gameObject.SetActive(false);
        GameControler.Instance.isStop = false;
    }

    public void ClickTag()
    {
		tagdesLabel.text = tagConfigs[0].name + ":" + tagConfigs[0].effectDesStr;
		tagdesObj.SetActive(true);
    }
    public void ClickTag2()
    {
		tagdesLabel.text = tagConfigs[1].name + ":" + tagConfigs[1].effectDesStr;
		tagdesObj.SetActive(true);
    }
    public void Click_Destory()
    {
        // Uses the same removal steps as a drop on DestoryNpcUIObj. MainPanel's DestoryHero
        // listener animates the card away, and ClosePanel resumes the game.
        owner.endTime = GameControler.Instance.gameTime;
        GameControler.Instance.playerGourp.removedNpcData.Add(owner);
        GameControler.Instance.playerGourp.npcMap.Remove(owner);
        Utility.Singleton<Utility.EventManager>.Instance.DispatchEvent(EventID.DestoryHero, new object[] { owner.guid });
        ClosePanel();

    }
}
