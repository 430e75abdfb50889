/*
 * A hero card in an NGUI list shows name, level, hp, stars, tags, fruit, head icon and the hero's
 * current event. InitObj binds the NpcEntity and stores its hp, talent and level. Each later
 * RefreshObj compares those stored values with the owner's current ones: a change plays an up or
 * down tween, hidden again by a 2.9 second game-time timer, and redraws the stars. The event area
 * is redrawn by event state, and the slider shows time over maxTime. When a passed Event reaches
 * maxTime, RandomMoveControler flies prestige particles to a fame label, and each arrival updates
 * MainPanel's fame labels.
 */
using System.Collections.Generic;
using UnityEngine;
using Utility;
using Excel2Json;

public class NPCUIobj : MonoBehaviour
{
    public UILabel levelLabel;//等级
    public UISprite levelSprite;//星等级背景
    public UILabel nameLabel;//名字
    public UILabel hpLabel;//血量
    public List<UISprite> stars;//潜力
    public UISlider slider;//进度条
    /// <summary>
    /// The hero this card draws. It is set by InitObj, and RefreshObj, RefreshFruit and
    /// ShowHeadIcon all read it without a null check, so InitObj must run first.
    /// </summary>
    public NpcEntity owner;//所属人

    [HideInInspector]
    public EventEntity eventEntity;//正在进行的事件

    public GameObject eventobj;

    public UILabel otherEventLabel;//其他事件
    public UILabel eventLabelLabel;//事件等级
    public UILabel eventNameLabel;//事件名字
    public UILabel eventDengerLabel;//事件进度条
    public UISprite eventSprite;//事件图标

    public UISprite headicon_bg;
    public UISprite headicon_hear;
    public UISprite headicon_mouse;

    public GameObject eventHead;

    public UISprite headicon_bg_event;
    public UISprite headicon_hear_event;
    public UISprite headicon_mouse_event;

    /// <summary>
    /// Each stat has an up and a down tween. Only the one matching the direction of change is
    /// started, but the hide timer hides both.
    /// </summary>
    public TweenPosition levelupTween, leveldownTween, hpdownTween, hpUpTween;

    /// <summary>
    /// The event entity drawn last. It is compared by reference with owner.eventEntity, so
    /// assigning a new entity object forces a full redraw of the event area.
    /// </summary>
    private EventEntity _eventEntity;
    /// <summary>
    /// Values from the previous refresh. A difference from the owner's values starts the hp or
    /// level tween or a star redraw. InitObj seeds them, so the first RefreshObj starts no tween.
    /// </summary>
    private int _hp, _talent, _level;
    /// <summary>
    /// The endsuccessrate drawn last. A change redraws the event area even when the entity is the
    /// same object.
    /// </summary>
    private float _successrate;

    /// <summary>
    /// Pending hide timers. A new change removes the pending one before adding its own, so the 2.9
    /// second window restarts from the latest change.
    /// </summary>
    private Timer levelupTimer;
    private Timer hpdownTimer;

    public void InitObj(NpcEntity owner)
    {
        this.owner = owner;
        nameLabel.text = owner.name;
        _hp = owner.hp;
        _talent = owner.talent;
        _level = owner.level;
        RefreshStar();
        RefreshObj();
        ShowHeadIcon();
       
        // Tags are collected in the order main, work, race, skipping ids of 0. At most the first
        // two get labels. For example, tagid 0, workTagid 5 and raceTagid 3 give the work tag on
        // tagLabel and the race tag on tag2Label.
        List<TagConfig> tags = new List<TagConfig>();
        if (owner.tagid != 0)
        {
             tags.Add(owner.tagconfig);
        }
        if(owner.workTagid != 0)
        {
            tags.Add(owner.worktagconfig);
        }
        if (owner.raceTagid != 0)
        {
            tags.Add(owner.racetagconfig);
        }
        if (tags.Count == 0)
        {
            tagobj.SetActive(false);
            tag2obj.SetActive(false);
        }
        else if (tags.Count == 1)
        {
            tagobj.SetActive(true);
            tag2obj.SetActive(false);
            tagLabel.text = tags[0].name;
        }
        else
        {
            tagobj.SetActive(true);
            tag2obj.SetActive(true);
            tagLabel.text = tags[0].name;
            tag2Label.text = tags[1].name;
        }

        // The fruit is drawn last, after the tag widgets are set.
        RefreshFruit();
    }

    public void RefreshFruit()
    {
        // A fruitid of 0 hides the sprite. Ids 1 to 5 set a color. Any other nonzero id shows the
        // sprite with whatever color it had before.
        fuitSprite.gameObject.SetActive(owner.fruitid != 0);
        switch (owner.fruitid)
        {
            case 1:
                //红
                fuitSprite.color = Color.red;
                break;
            case 2:
                //绿
                fuitSprite.color = Color.green;
                break;
            case 3:
                //白
                fuitSprite.color = Color.white;
                break;
            case 4:
                //棕
                fuitSprite.color = new Color(0.41f, 0.15f, 0.0f);
                break;
            case 5:
                //蓝
                fuitSprite.color = Color.blue;
                break;
            default:
                break;
        }
    }

    void RefreshStar()
    {
        // Stars are drawn by GlobleHelper from the owner, into the stars list.
        GlobleHelper.SetStar(owner, stars);
    }

    public void ShowHeadIcon()
    {
        // Sprite names are built from appearance ids. For example, backColorid 4 gives "BG_04",
        // and a man with hearid 3 and hearColorid 2 gives "B03_02".
        headicon_bg.spriteName = "BG_0"+owner.backColorid;
        headicon_hear.spriteName = (owner.isman ? "B0" : "G0") + owner.hearid + "_0" + owner.hearColorid;
        headicon_mouse.spriteName = "HeadIcon_m" + owner.mouseid;
    }

    public void RefreshObj()
    {
        // The level config's color[0] and color[1] are the top and bottom of the gradient, shared
        // by the level label and its background sprite.
        var config = GlobleHelper.GetLevelAttributeConfigWithLevel(owner.level);
        var c1 = NGUIText.ParseColor24(config.color[0], 0);
        var c2 = NGUIText.ParseColor24(config.color[1], 0);
        levelLabel.text = owner.levelToString;
        levelLabel.gradientTop = c1;
        levelLabel.gradientBottom = c2;
        levelSprite.gradientTop = c1;
        levelSprite.gradientBottom = c2;
        // The hp text is written on every refresh, even when the stored value matches.
        hpLabel.text = owner.hp.ToString();

        if (_hp != owner.hp)
        {
            TweenPosition tween = null;
            // The direction picks the tween. For example, a stored 50 with owner.hp 40 plays
            // hpdownTween, and the stored value becomes 40.
            if (_hp > owner.hp)
            {
                tween = hpdownTween;
            }
            else
            {
                tween = hpUpTween;
            }
            _hp = owner.hp;

            if (hpdownTimer != null)
            {
                TimerManager.Instance.RemoveTimer(hpdownTimer);
            }
            tween.gameObject.SetActive(true);
            tween.ResetToBeginning();
            tween.PlayForward();

            // After 2.9 seconds of game time the callback clears the field and hides both hp
            // tweens, whichever one was played.
            hpdownTimer = TimerManager.Instance.AddTimer(2.9f, () => {
                hpdownTimer = null;
                hpdownTween.gameObject.SetActive(false);
                hpUpTween.gameObject.SetActive(false);
            }, Timer.TimerType.GameTimeUpdate, 1);

            // The event is dispatched for both rises and falls of hp, with the hp label's object
            // as the argument.
            EventManager.Instance.DispatchEvent(EventID.HeroHpDownShow, hpLabel.gameObject);
        }
        // A talent change only redraws the stars and plays no tween.
        if(_talent != owner.talent)
        {
            _talent = owner.talent;
            RefreshStar();
        }
        if (_level != owner.level)
        {
            // Same scheme as hp: a drop plays leveldownTween, a rise plays levelupTween, and
            // levelupTimer restarts the hide window.
            TweenPosition tween = null;
            if (_level > owner.level)
            {
                tween = leveldownTween;
            }
            else
            {
                tween = levelupTween;
            }
            _level = owner.level;
            if (levelupTimer != null)
            {
                TimerManager.Instance.RemoveTimer(levelupTimer);
            }
            tween.gameObject.SetActive(true);
            tween.ResetToBeginning();
            tween.PlayForward();

            levelupTimer = TimerManager.Instance.AddTimer(2.9f, () => {
                levelupTimer = null;
                leveldownTween.gameObject.SetActive(false);
                levelupTween.gameObject.SetActive(false);
            }, Timer.TimerType.GameTimeUpdate, 1);
        }
        // Redraws on a new event entity, on every frame while time is 0 or the hero is Out, or when
        // the success rate changed. _eventEntity is dereferenced here, so after the first refresh
        // owner.eventEntity must never be null.
        if (_eventEntity != owner.eventEntity || _eventEntity.time == 0 || _eventEntity.state == EventState.Out || _successrate != _eventEntity.endsuccessrate)
        {
            _eventEntity = owner.eventEntity;
            _successrate = _eventEntity.endsuccessrate;
            // The Event state shows the event icon and danger count and hides the recruit head. It
            // colors the name by rarity: 0 white, 1 magenta, 2 yellow; other values keep the
            // previous gradient.
            if(_eventEntity.state == EventState.Event)
            {
                eventHead.SetActive(false);
                eventobj.SetActive(true);
                eventSprite.gameObject.SetActive(true);
                eventDengerLabel.gameObject.SetActive(_eventEntity.denger > 0);
                otherEventLabel.text = "";
                slider.foregroundWidget.color = Color.yellow;
                var eventconfig = GlobleHelper.GetLevelAttributeConfigWithLevel(_eventEntity.eventLevel);
                var e1 = NGUIText.ParseColor24(eventconfig.color[0], 0);
                var e2 = NGUIText.ParseColor24(eventconfig.color[1], 0);
                eventNameLabel.text = _eventEntity.eventName;
                switch (_eventEntity.eventRare)
                {
                    case 0:
                        eventNameLabel.gradientTop = Color.white;
                        eventNameLabel.gradientBottom = Color.white;
                        break;
                    case 1:
                        eventNameLabel.gradientTop = Color.magenta;
                        eventNameLabel.gradientBottom = Color.magenta;
                        break;
                    case 2:
                        eventNameLabel.gradientTop = Color.yellow;
                        eventNameLabel.gradientBottom = Color.yellow;
                        break;
                    default:
                        break;
                }
                eventSprite.spriteName = "icon_rw" + _eventEntity.eventRare;
                eventSprite.gradientTop = e1;
                eventSprite.gradientBottom = e2;
                // The success rate is truncated to a whole percent and clamped. For example, 0.756
                // gives 75, shown green (70 or more); 0.3 gives 30, shown red (30 or less); 1.4
                // gives 140, clamped to 100.
                int per = (int)(_eventEntity.endsuccessrate * 100);
                per = Mathf.Clamp(per, 0, 100);
                eventLabelLabel.text = per + "% ";
                if (per >= 70)
                {
                    eventLabelLabel.color = Color.green;
                }
                else if (per <= 30)
                {
                    eventLabelLabel.color = Color.red;
                }
                else
                {
                    eventLabelLabel.color = Color.white;
                }
                eventDengerLabel.text = _eventEntity.denger.ToString();
            }
            else if (_eventEntity.state == EventState.Recruit)
            {
                eventHead.SetActive(true);
                eventobj.SetActive(true);
                eventDengerLabel.gameObject.SetActive(false);
                otherEventLabel.text = "";
                slider.foregroundWidget.color = new Color(0, 0, 0.6f);
                var eventconfig = GlobleHelper.GetLevelAttributeConfigWithLevel(_eventEntity.eventLevel);
                eventNameLabel.text = _eventEntity.eventName;
                eventNameLabel.gradientTop = NGUIText.ParseColor24(eventconfig.color[0], 0);
                eventNameLabel.gradientBottom = NGUIText.ParseColor24(eventconfig.color[1], 0);
                int per = (int)(_eventEntity.endsuccessrate * 100);
                per = Mathf.Clamp(per, 0, 100);
                eventLabelLabel.text = per + "% ";
                if (per >= 70)
                {
                    eventLabelLabel.color = Color.green;
                }
                else if (per <= 30)
                {
                    eventLabelLabel.color = Color.red;
                }
                else
                {
                    eventLabelLabel.color = Color.white;
                }

                // owner.eventEntity is read here; at this point it is the same object as
                // _eventEntity, assigned above.
                headicon_bg_event.spriteName = "BG_0" + owner.eventEntity.recruitHero.backColorid;
                headicon_hear_event.spriteName = (owner.eventEntity.recruitHero.isman ? "B0" : "G0") + owner.eventEntity.recruitHero.hearid + "_0" + owner.eventEntity.recruitHero.hearColorid;
                headicon_mouse_event.spriteName = "HeadIcon_m" + owner.eventEntity.recruitHero.mouseid;
            }
            else if (_eventEntity.state == EventState.Training)
            {
                eventHead.SetActive(false);
                eventobj.SetActive(false);
                eventSprite.gameObject.SetActive(false);
                eventDengerLabel.gameObject.SetActive(false);
                otherEventLabel.text = _eventEntity.eventName;
                slider.foregroundWidget.color = new Color(0, 0, 0.6f);
            }
            else
            {
                eventHead.SetActive(false);
                eventobj.SetActive(false);
                otherEventLabel.text = _eventEntity.eventName;
                // Any other state writes its name into otherEventLabel. The bar is green for Dead
                // and blue otherwise, but Out turns it red, fills it and returns before the
                // progress line below could overwrite the value.
                slider.foregroundWidget.color = _eventEntity.state == EventState.Dead ? Color.green : Color.blue;
                if(_eventEntity.state == EventState.Out)
                {
                    slider.foregroundWidget.color = Color.red;
                    slider.value = 1;
                    return;
                }
            }
        }

        // The float cast stops integer division. For example, time 30 and maxTime 120 give 0.25,
        // and values outside 0 to 1 are clamped.
        slider.value = Mathf.Clamp((float)_eventEntity.time / _eventEntity.maxTime, 0f, 1f);
        if (_eventEntity.state == EventState.Event || _eventEntity.state == EventState.Recruit)
        {
            // While time equals maxTime this runs on every refresh; rewardShown lets the particle
            // animation of a passed event start only once.
            if (_eventEntity.time == _eventEntity.maxTime)
            {
                // Once time reaches maxTime, the percentage text is replaced by one of two result
                // texts chosen by isPass, green or red.
                eventLabelLabel.text = _eventEntity.isPass ? "成功" : "失败";
                eventLabelLabel.color = _eventEntity.isPass ? Color.green : Color.red;

                if (_eventEntity.state == EventState.Event && _eventEntity.isPass && !_eventEntity.rewardShown)
                {
                    _eventEntity.rewardShown = true;
                    // rareGetPrestige, indexed by rarity, gives the particle count; 0 means no
                    // animation. effectPrestige picks both the particle color id and the target
                    // fame label.
                    if (_eventEntity.config.rareGetPrestige[_eventEntity.eventRare] > 0)
                    {
                        // This copy is captured by the callback, which runs once for each
                        // particle, because ShowAnimation passes the same action to every one.
                        int bufeffect = _eventEntity.config.effectPrestige;
                        RandomMoveControler.ShowAnimation(_eventEntity.config.effectPrestige, _eventEntity.config.rareGetPrestige[_eventEntity.eventRare], this.eventobj.transform.position, MainPanel.Instance.fameLabels[_eventEntity.config.effectPrestige].transform, () => 
                        {
                            int buf = bufeffect;
                            int i = 0;
                            // Labels are refreshed from index bufeffect down to 0, with the second
                            // argument i*20 clamped to at least 1. For example, bufeffect 2 gives
                            // (2,1), (1,20), (0,40).
                            while (buf >= 0)
                            {
                                MainPanel.Instance.RefreshFameLabel(buf, (ulong)Mathf.Clamp(i * 20, 1, int.MaxValue));
                                buf--;
                                i++;
                            }
                        });
                    }
                }
            }
        }
    }

    /// <summary>
    /// Only an ongoing Event can be quit. A new Idle entity replaces it, and because its reference
    /// differs, RefreshObj redraws the event area at once.
    /// </summary>
    public void QuitEvent()
    {
        if(owner.eventEntity.state == EventState.Event)
        {
            EventEntity entity = new EventEntity(owner, EventState.Idle);
            owner.eventEntity = entity;
            RefreshObj();
        }
    }

    /// <summary>
    /// This is NGUI's click message. The guard ignores clicks on a card that has no owner yet.
    /// </summary>
    void OnClick()
    {
        if(owner != null)
        {
            MainPanel.Instance.npcinfoPanel.OpenPanel(owner);
        }
    }

    /// <summary>
    /// Tag and fruit widgets, filled by InitObj and RefreshFruit.
    /// </summary>
    public GameObject tagobj;
    public UILabel tagLabel;
    public GameObject tag2obj;
    public UILabel tag2Label;
    public UISprite fuitSprite;
}
