/*
 * Drives the in-game main screen: a header with group name, hero count, time and level progress,
 * five fame tiers, and a two-column grid of hero cards. Cards are pooled: shown ones live in objs
 * in layout order, and idle ones sit in bufobjs parked far off screen. Hero add and destroy events
 * move cards between the two. InitPanel registers those listeners and builds the cards. TimeRun
 * refreshes the screen from the group's state, re-sorting by level and animating moves and the
 * level bar, while UpdateFunction smooths each card's event progress.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Utility;

public class MainPanel : UIPanelDecorator
{
	/// <summary>
	/// Resolves through GameStartPanel, so it is null until that panel's load chain has
	/// instantiated this panel.
	/// </summary>
	public static MainPanel Instance { get { return GameStartPanel.Instance.mainPanel; } }

    public GuidPanel guidPanel;
    public SettingPanel settingPanel;
	public NpcInfoPanel npcinfoPanel;
	public NpcInfoPanel SimpleNpcInfoPanel;
	public SrollEventPanel scrollEventPanel;

	public GamePassedPanel gamePassedPanel;

	public UIGrid grid;
	public UILabel nameLabel;
	public UILabel timeLabel;
	public UILabel levelLabel;
	public UISlider levelSlider;

	public UILabel levelSliderLabel;

	public List<UILabel> fameLabels;
	public List<UILabel> fameReduceLabels;
	public List<TweenPosition> fameReducetweens;
	[HideInInspector]
    public List<ulong> buffames = new List<ulong>();

	public GameObject npcUIObj;

	public GameObject randomBtn;
	List<NPCUIobj> objs = new List<NPCUIobj>();
	List<NPCUIobj> bufobjs = new List<NPCUIobj>();

	/// <summary>
	/// Seconds since the last background click, capped near 1 by Update. Click_BackGroud needs more
	/// than 0.2.
	/// </summary>
	float clicktime;
	/// <summary>
	/// Set when a card is destroyed so the next TimeRun lays out the remaining cards again.
	/// </summary>
	bool repoint;

	List<string> fameName = new List<string> { "平民：", "贵族：", "皇族：", "世界：", "宇宙：" };

	void Update()
	{
		if (clicktime < 1) clicktime += Time.deltaTime;
	}

	public void UpdateFunction()
	{
		scrollEventPanel.UpdateFunction();
		for (int i = 0; i < objs.Count; i++)
		{
			int time = objs[i].owner.eventEntity.time;
			float useMax = 1f / objs[i].owner.eventEntity.maxTime;
			float basicTime = (GameControler.Instance.t) / ((float)GameControler.Instance.speed / GameControler.Instance.speedX);
			// The value is (time + basicTime) / maxTime, where basicTime is the controller's t
			// divided by speed / speedX. For example, time 2, maxTime 5 and basicTime 0.5 give
			// 0.5.
			objs[i].slider.value = time * useMax + useMax * basicTime;
		}

	}
	void DestoryHero(object[] args)
	{
		ulong guid = (ulong)args[0];
		for (int i = 0; i < objs.Count; i++)
		{
			if(objs[i].owner.guid== guid)
			{
				// The coroutine runs on the card itself, and only the first card with this guid is
				// removed.
				objs[i].StartCoroutine(DestoryNpcObj(objs[i]));
				break;
			}
		}
		repoint = true;
	}
	void AddHero(object[] args)
	{
		NpcEntity npc = args[0] as NpcEntity;
		NPCUIobj obj;
		// Reuses a pooled card when one exists; otherwise it instantiates the prefab under the
		// grid.
		if (bufobjs.Count > 0)
		{
			obj = bufobjs[0];
			bufobjs.RemoveAt(0);
		}
		else
		{
			obj = Instantiate(npcUIObj, grid.transform).GetComponent<NPCUIobj>();
		}
		obj.transform.parent = grid.transform;
		obj.InitObj(npc);
		objs.Add(obj);
		// With n cards after the add, x = (1 - n % 2) * cellWidth and y = -(n - 1) / 2 rows in
		// integer division. So n = 1 gives (0, 0), n = 2 gives (cellWidth, 0) and n = 3 gives (0,
		// -cellHeight), the same slots MoveNpcObj targets.
		obj.transform.localPosition = new Vector3((1 - objs.Count % 2) * grid.cellWidth, -(objs.Count - 1) / 2 * grid.cellHeight);
    }
	public void InitPanel()
	{
		Utility.Singleton<EventManager>.Instance.AddEventListener(EventID.AddHero, AddHero);
		Utility.Singleton<EventManager>.Instance.AddEventListener(EventID.DestoryHero, DestoryHero);
		PowerGroupEntity powerGroupEntity = GameControler.Instance.playerGourp;
		nameLabel.text = powerGroupEntity.groupName + "(" + powerGroupEntity.npcMap.Count + "/" + Utility.Singleton<ConfigDataManager>.Instance.GetConfigData<Excel2Json.LevelAttributeConfig>(powerGroupEntity.groupLevel).heroCount + ")";
		Excel2Json.LevelAttributeConfig config = Utility.Singleton<ConfigDataManager>.Instance.GetConfigData<Excel2Json.LevelAttributeConfig>(powerGroupEntity.groupLevel);
		levelLabel.text = config.name;
		// A levelup of 0 marks the top level, so the bar is full and the label reads MAX.
		levelSlider.value = config.levelup > 0 ? (float)powerGroupEntity.fames[config.effectPrestige] / config.levelup : 1;
		levelSliderLabel.text = config.levelup > 0 ? powerGroupEntity.fames[config.effectPrestige] + "/" + config.levelup : "MAX";

        InitNpcs();

        buffames = new List<ulong>(powerGroupEntity.fames);
        RefreshFameLabel();
		scrollEventPanel.InitPanel();
		// A gameTime of exactly 360 is handled as a fresh run. The game pauses for the naming
		// panel, whose confirm opens the guides. The random button appears only when history holds
		// past runs.
		if (GameControler.Instance.gameTime == 360)
		{
			changeNamePanel.SetActive(true);
			GameControler.Instance.isStop = true;

			if (Utility.Singleton<AccountFileInfo>.Instance.settingInfo.historyGroupEntity != null && Utility.Singleton<AccountFileInfo>.Instance.settingInfo.historyGroupEntity.Count > 0)
			{
				randomBtn.gameObject.SetActive(true);
				return;
			}
			randomBtn.gameObject.SetActive(false);

		}
		else
		{
			guidPanel.OpenPanel();
		}
	}
	public void ChangeFames(ulong[] reduces,bool isreduce=true)
	{
		for (int i = 0; i < fameReducetweens.Count; i++)
		{
			// A per-iteration copy, so each timer callback clears its own label rather than the
			// last index.
			int bufint = i;
			if (reduces[i] > 0)
			{
				if (isreduce)
				{
					buffames[i] -= reduces[i];
					fameReduceLabels[bufint].color = Color.red;
					fameReduceLabels[bufint].text = "-"+reduces[i];
				}
				else
				{
					buffames[i] += reduces[i];
					fameReduceLabels[bufint].color = Color.green;
					fameReduceLabels[bufint].text = "+" + reduces[i];
				}
				this.fameReducetweens[i].ResetToBeginning();
				fameReducetweens[i].PlayForward();
				// Clears the delta text 0.1 s before the tween's duration ends.
				Utility.Singleton<TimerManager>.Instance.AddTimer(fameReducetweens[i].duration-0.1f, () =>
				{

					fameReduceLabels[bufint].text = "";
				}, Timer.TimerType.GameTimeUpdate, 1);

			}

		}
	}
	void RefreshFameLabel()
    {
        // Tier 0 is always shown; higher tiers stay blank while their value is 0.
        fameLabels[0].text = fameName[0] + buffames[0].ToString();
        fameLabels[1].text = buffames[1] > 0 ? fameName[1] + buffames[1].ToString() : "";
        fameLabels[2].text = buffames[2] > 0 ? fameName[2] + buffames[2].ToString() : "";
        fameLabels[3].text = buffames[3] > 0 ? fameName[3] + buffames[3].ToString() : "";
        fameLabels[4].text = buffames[4] > 0 ? fameName[4] + buffames[4].ToString() : "";
    }
    public void RefreshFameLabel(int id,ulong addcount)
    {
        // Unlike the full refresh, this shows the tier even when its value was 0 before.
        buffames[id] += addcount;
        fameLabels[id].text = fameName[id] + buffames[id].ToString();
    }
    public void TimeRun()
    {
		PowerGroupEntity powerGroupEntity = GameControler.Instance.playerGourp;
		nameLabel.text = powerGroupEntity.groupName + "(" + powerGroupEntity.npcMap.Count + "/" + Utility.Singleton<ConfigDataManager>.Instance.GetConfigData<Excel2Json.LevelAttributeConfig>(powerGroupEntity.groupLevel).heroCount + ")";
		timeLabel.text = GlobleHelper.ToTimeString(GameControler.Instance.gameTime);
		Excel2Json.LevelAttributeConfig config = Utility.Singleton<ConfigDataManager>.Instance.GetConfigData<Excel2Json.LevelAttributeConfig>(powerGroupEntity.groupLevel);
		float progress = config.levelup > 0 ? (float)powerGroupEntity.fames[config.effectPrestige] / config.levelup : 1;
		// Animates only when progress moved more than 0.0001 from the last target, restarting any
		// running bar animation.
		if (Mathf.Abs(progress - levelSliderValue) > 0.0001f)
        {
			levelSliderValue = progress;
			levelSliderLabel.text = config.levelup > 0 ? powerGroupEntity.fames[config.effectPrestige] + "/" + config.levelup : "MAX";
			if (levelSliderRoutine != null) StopCoroutine(levelSliderRoutine);
			levelSliderRoutine = LevelSliderMove();
			StartCoroutine(levelSliderRoutine);

		}
		for (int i = 0; i < objs.Count; i++)
		{
			objs[i].RefreshObj();

		}
		bool isreset = false;
		List<NPCUIobj> bufNpcUi = new List<NPCUIobj>(objs);
		// Makes a copy sorted by level, highest first; any index mismatch adopts the new order.
		// List.Sort is not stable, so cards of equal level may also swap places.
		bufNpcUi.Sort((x, y) => y.owner.level.CompareTo(x.owner.level));
		for(int i = 0; i < bufNpcUi.Count; i++)
        {
			if(bufNpcUi[i]!=objs[i])
            {
				isreset = true;
				objs = bufNpcUi;
				break;
            }
        }
		// One layout animation covers both reorders and removals. A running one is stopped and
		// restarted from the current positions.
		if (isreset || repoint)
		{
			repoint = false;
			if (moveNpcRoutine != null) StopCoroutine(moveNpcRoutine);
			moveNpcRoutine = MoveNpcObj();
			StartCoroutine(moveNpcRoutine);
		}

		// Compares against the label text, so the passed panel opens once when level ID 10 is
		// reached during play. Because InitPanel already set the label, loading a save at that
		// level does not reopen it.
		if (config.name != levelLabel.text)
		{
			levelLabel.text = config.name;
            if (config.ID == 10)
            {
				gamePassedPanel.OpenPanel();
			}
		}
	}

	public void InitNpcs()
    {
        InitNpcs(new List<NpcEntity>(GameControler.Instance.playerGourp.npcMap));
    }
    /// <summary>
    /// Parks every current card in the pool off screen. It then takes cards back from the front of
    /// the pool, instantiating only when the pool is empty, one per hero in npcMap order.
    /// grid.Reposition then lays them out.
    /// </summary>
    private void InitNpcs(List<NpcEntity> showList)
    {
		for (int i = 0; i < objs.Count; i++)
		{
			objs[i].transform.parent = this.transform;
			objs[i].transform.localPosition = Vector3.one * 10000;
		}
		bufobjs.AddRange(objs);
		objs.Clear();
		for (int i = 0; i < showList.Count; i++)
		{

            NPCUIobj obj;
            if (bufobjs.Count > 0)
            {
                obj = bufobjs[0];
                bufobjs.RemoveAt(0);
            }
            else
			{
                obj = Instantiate(npcUIObj, grid.transform).GetComponent<NPCUIobj>();
			}
			obj.transform.parent = this.grid.transform;
			obj.InitObj(showList[i]);
			objs.Add(obj);
		}
		grid.Reposition();
	}

	public void Click_BackGroud()
	{
		// Throttles manual time steps to one per 0.2 s.
		if (clicktime > 0.2)
		{
			clicktime = 0;
			GameControler.Instance.TimeRun();
			Utility.Singleton<EventManager>.Instance.DispatchEvent(EventID.ClickTimeRun);
		}

	}

    public void Click_Setting()
    {
        settingPanel.OpenPanel();
        Utility.Singleton<EventManager>.Instance.DispatchEvent(EventID.OpenSettingPanel);
    }

	public float destoryMoveTime = 2;
	public int destoryMoveDistance = 50;
	public AnimationCurve destoryCurve;

    IEnumerator DestoryNpcObj(NPCUIobj o)
	{
		// Cards right of local x 100 slide right; the others slide left.
		Vector3 moveVec3 = o.transform.localPosition.x > 100 ? Vector3.right : Vector3.left;
		TweenAlpha alpha = o.gameObject.AddComponent<TweenAlpha>();
		alpha.duration = destoryMoveTime;
		alpha.from = 1;
		alpha.to = 0;
		// Removed from objs at once, so TimeRun's sorting and MoveNpcObj leave the card alone
		// while it fades.
		objs.Remove(o);
		alpha.PlayForward();
		float time = 0;
		Transform transform = o.transform;
		Vector3 basicVec3 = transform.localPosition;
		while (true)
		{
			time += Time.deltaTime;
			transform.localPosition = basicVec3 + destoryCurve.Evaluate(time / destoryMoveTime) * destoryMoveDistance * moveVec3;
			if (time >= destoryMoveTime)
			{
				break;
			}
			yield return 0;
		}
		// After the fade the card goes back to the pool, parked off screen under this panel.
		Destroy(alpha);
		bufobjs.Add(o);
		o.transform.parent = this.transform;
		o.transform.localPosition = Vector3.one*10000;

	}


	public float moveTime = 1;
	public AnimationCurve moveCurve;
	IEnumerator moveNpcRoutine;
	IEnumerator MoveNpcObj()
	{
		// Snapshots the current order. Slot i targets column i % 2 and row i / 2.
		List<NPCUIobj> movingObjs = new List<NPCUIobj>(objs);
		List<Vector3> startvecList = new List<Vector3>();
		List<Vector3> moveVecList = new List<Vector3>();
		for (int i = 0; i < movingObjs.Count; i++)
		{
			startvecList.Add(movingObjs[i].transform.localPosition);
			moveVecList.Add(new Vector3(i % 2 * grid.cellWidth, -(i / 2) * grid.cellHeight) - movingObjs[i].transform.localPosition);
		}
		float time = 0;
		while (true)
		{
			time += Time.deltaTime;
			for (int i = 0; i < movingObjs.Count; i++)
			{
				// Skips cards that left objs during the move, such as cards being destroyed.
				if (objs.Contains(movingObjs[i]))
				{
					movingObjs[i].transform.localPosition = moveCurve.Evaluate(time / moveTime) * moveVecList[i] + startvecList[i];
				}

			}
			if (time >= moveTime)
			{
				break;
			}
			yield return 0;
		}
	}



	IEnumerator LevelSliderMove()
	{
		// Starts from the bar's current value, so a restarted animation continues toward
		// levelSliderValue without a jump.
		float oldValue = levelSlider.value;
		float newValue = levelSliderValue;
		float time = 0;
		while (true)
		{
			time += Time.deltaTime;
			levelSlider.value= levelSliderCurve.Evaluate(time / levelSliderMoveTime) * (newValue - oldValue) + oldValue;
			if (time >= levelSliderMoveTime)
			{
				break;
			}
			yield return 0;
		}
	}

	public float levelSliderMoveTime = 1;
	public AnimationCurve levelSliderCurve;
	/// <summary>
	/// The last progress target TimeRun animated toward, used to detect a change.
	/// </summary>
	float levelSliderValue;
	IEnumerator levelSliderRoutine;

	#region 设置公司名字
	public GameObject changeNamePanel;
	public UIInput input;
	public void Click_ChangeName()
	{
		// Ends the fresh-run pause set in InitPanel; TimeRun first refreshes the header with the
		// new name.
		GameControler.Instance.playerGourp.groupName = input.value;
		changeNamePanel.SetActive(false);
		TimeRun();
		GameControler.Instance.isStop = false;
		guidPanel.OpenPanel();
    }
	#endregion
	/// <summary>
	/// 重置
	/// </summary>
	public void Click_ResetGameinfo()
	{
		GameControler.Instance.ResetGameinfo();
	}
    }
