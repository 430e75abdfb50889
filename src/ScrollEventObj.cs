/*
 * A draggable card in the scroll-event list that stands for an event, a recruit, a training
 * session or a consumable item. InitObj draws the card according to its entity's state. Dragging
 * saves the card's place, and releasing puts it back. If the card is dropped on a hero card of a
 * hero in the player's group, the event is assigned to that hero or the item is applied. The
 * card's info is then removed from the controller and the panel, the card is parked off-screen and
 * the hero card is refreshed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Utility;
using Excel2Json;

public class ScrollEventObj : UIDragDropItem
{
    public UILabel eventLabelLabel;//事件等级
    public UILabel eventNameLabel;//事件名字
    public UILabel eventDengerLabel;//事件进度条
    public UISprite eventSprite;//事件图标
    public GameObject headobj;
    public UISprite headicon_bg;
    public UISprite headicon_hear;
    public UISprite headicon_mouse;
    public UILabel hpLabel;
    public bool isDrag;
    /// <summary>
    /// The entry this card draws. Its EventEntity's state drives drawing, clicking and the drop
    /// effect.
    /// </summary>
    public ScrollEventControler.ScrollEventInfo info;

    /// <summary>
    /// The parent and local position from before the drag, restored on every release.
    /// </summary>
    private Transform oldParent;
    private Vector3 oldPosition;

    public void InitObj(ScrollEventControler.ScrollEventInfo info)
    {
        this.info = info;
        switch (info.EventEntity.state)
        {
            case EventState.Event:
                headobj.SetActive(false);
                eventSprite.gameObject.SetActive(true);
                eventDengerLabel.gameObject.SetActive(info.EventEntity.denger > 0);
                var config = GlobleHelper.GetLevelAttributeConfigWithLevel(info.EventEntity.eventLevel);
                var c1 = NGUIText.ParseColor24(config.color[0], 0);
                var c2 = NGUIText.ParseColor24(config.color[1], 0);
                eventNameLabel.text = info.EventEntity.eventName;
                switch (info.EventEntity.eventRare)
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
                eventSprite.spriteName = "icon_rw" + info.EventEntity.eventRare;
                eventSprite.gradientTop = c1;
                eventSprite.gradientBottom = c2;
                // Unlike the hero card's percentage, this label shows the event level number in
                // the level gradient.
                eventLabelLabel.text = info.EventEntity.eventLevel.ToString();
                eventLabelLabel.gradientTop = c1;
                eventLabelLabel.gradientBottom = c2;
                eventDengerLabel.text = info.EventEntity.denger.ToString();
                break;
            // Recruit cards show the recruited hero's face instead of an event icon.
            case EventState.Recruit:
                eventSprite.gameObject.SetActive(false);
                eventDengerLabel.gameObject.SetActive(false);
                ShowHeadIcon();
                break;
            case EventState.Training:
                headobj.SetActive(false);
                eventSprite.gameObject.SetActive(false);
                eventDengerLabel.gameObject.SetActive(false);
                eventLabelLabel.text = "";
                eventNameLabel.text = info.EventEntity.eventName;
                eventNameLabel.gradientBottom = Color.yellow;
                eventNameLabel.gradientTop = Color.yellow;
                break;
            // Item states share one layout; the inner switch picks only the icon and a fixed name.
            case EventState.Heart:
            case EventState.Tear:
            case EventState.RedF:
            case EventState.GreenF:
            case EventState.WhiteF:
            case EventState.BrownF:
            case EventState.BlueF:
                //物品
                headobj.SetActive(false);
                eventSprite.gameObject.SetActive(true);
                eventDengerLabel.gameObject.SetActive(false);
                eventSprite.gradientTop = Color.white;
                eventSprite.gradientBottom = Color.white;
                eventLabelLabel.text = "";
                eventNameLabel.gradientBottom = Color.yellow;
                eventNameLabel.gradientTop = Color.yellow;
                switch (info.EventEntity.state)
                {
                    case EventState.Heart:
                        eventSprite.spriteName = "icon_1";
                        eventNameLabel.text = "生命药剂";
                        break;
                    case EventState.Tear:
                        eventSprite.spriteName = "icon_2";
                        eventNameLabel.text = "灵泪结晶";
                        break;
                    case EventState.RedF:
                        eventSprite.spriteName = "icon_f1";
                        eventNameLabel.text = "火焰果实";
                        break;
                    case EventState.GreenF:
                        eventSprite.spriteName = "icon_f2";
                        eventNameLabel.text = "生命果实";
                        break;
                    case EventState.WhiteF:
                        eventSprite.spriteName = "icon_f3";
                        eventNameLabel.text = "飓风果实";
                        break;
                    case EventState.BrownF:
                        eventSprite.spriteName = "icon_f4";
                        eventNameLabel.text = "大地果实";
                        break;
                    case EventState.BlueF:
                        eventSprite.spriteName = "icon_f5";
                        eventNameLabel.text = "冰霜果实";
                        break;
                }
                break;
            default:
                break;
        }
    }

    public void ShowHeadIcon()
    {
        headobj.SetActive(true);
        eventSprite.gameObject.SetActive(false);
        eventDengerLabel.gameObject.SetActive(false);
        var npcentity = info.EventEntity.recruitHero;
        // The config is looked up by the hero's talent, not its level, and colors the talent text.
        var config = GlobleHelper.GetLevelAttributeConfigWithLevel(npcentity.talent);
        headicon_bg.spriteName = "BG_0" + npcentity.backColorid;
        headicon_hear.spriteName = (npcentity.isman ? "B0" : "G0") + npcentity.hearid + "_0" + npcentity.hearColorid;
        headicon_mouse.spriteName = "HeadIcon_m" + npcentity.mouseid;
        hpLabel.text = npcentity.hp.ToString();
        eventNameLabel.text = npcentity.name;
        eventNameLabel.gradientBottom = Color.white;
        eventNameLabel.gradientTop = Color.white;
        eventLabelLabel.text = npcentity.talentToString;
        eventLabelLabel.gradientTop = NGUIText.ParseColor24(config.color[0], 0);
        eventLabelLabel.gradientBottom = NGUIText.ParseColor24(config.color[1], 0);
    }

    void OnClick()
    {
        // Only recruit cards respond to a click, opening the info panel for the hero to be
        // recruited.
        if(info.EventEntity.state == EventState.Recruit)
        {
            MainPanel.Instance.npcinfoPanel.OpenPanel(info.EventEntity.recruitHero);
        }
    }

    protected override void OnDragStart()
    {
        // Recorded before base.OnDragStart, so the place from before the drag is kept.
        oldParent = transform.parent;
        oldPosition = transform.localPosition;
        isDrag = true;
        base.OnDragStart();
    }

    protected override void OnDragDropRelease(GameObject surface)
    {
        base.OnDragDropRelease(surface);
        // The target hero card is either on the drop surface itself or, for a surface tagged
        // NpcEventObj, on that surface's parent.
        var item = surface != null ? surface.GetComponent<NPCUIobj>() : null;
        // The card goes back to its place whatever it was dropped on; a successful drop then moves
        // it off-screen below.
        transform.parent = oldParent;
        transform.localPosition = oldPosition;
        if (surface != null && surface.CompareTag("NpcEventObj"))
        {
            item = surface.transform.parent.GetComponent<NPCUIobj>();
        }
        PowerGroupEntity group = GameControler.Instance.playerGourp;
        // Only a hero in the player group's npcMap accepts the drop; anywhere else the card simply
        // returns.
        if (item != null && group.npcMap.Contains(item.owner))
        {
            // This relies on EventState order: states below Heart are assigned as the hero's
            // event, while Heart and later states are items used up on the hero.
            if (info.EventEntity.state < EventState.Heart)
            {
                // The link is set both ways. The hero's previous entity is replaced, and its new
                // reference makes the card's RefreshObj redraw the event area.
                info.EventEntity.owner =  item.owner;
                item.owner.eventEntity = info.EventEntity;
            }
            else if(info.EventEntity.state == EventState.Heart)
            {
                // Heart adds effectvalues[2] of TagConfig 27 to hp; Tear adds the same field of
                // TagConfig 28 to talent. The card's next refresh plays the matching tween or star
                // redraw.
                item.owner.hp += ConfigDataManager.Instance.GetConfigData<TagConfig>(27).effectvalues[2];
            }
            else if (info.EventEntity.state == EventState.Tear)
            {
                item.owner.talent += ConfigDataManager.Instance.GetConfigData<TagConfig>(28).effectvalues[2];
            }
            else if(info.EventEntity.state == EventState.RedF)
            {
                // Fruit ids 1 to 5 match the colors in RefreshFruit, and a new fruit replaces any
                // earlier one.
                item.owner.fruitid = 1;
            }
            else if (info.EventEntity.state == EventState.GreenF)
            {
                item.owner.fruitid = 2;
            }
            else if (info.EventEntity.state == EventState.WhiteF)
            {
                item.owner.fruitid = 3;
            }
            else if (info.EventEntity.state == EventState.BrownF)
            {
                item.owner.fruitid = 4;
            }
            else if (info.EventEntity.state == EventState.BlueF)
            {
                item.owner.fruitid = 5;
            }
            // The Contains checks skip removal when the entry is already gone from the controller
            // or the panel.
            if (GameControler.Instance.scrollEventControler.eventinfos.Contains(info))
            {
                GameControler.Instance.scrollEventControler.eventinfos.Remove(info);
            }
            if (MainPanel.Instance.scrollEventPanel.objs.Contains(this))
            {
                MainPanel.Instance.scrollEventPanel.RemoveObj(info);
            }
            transform.localPosition = Vector3.one * 10000;
            // RefreshObj shows the hp, talent or event change, and RefreshFruit the fruit.
            item.RefreshObj();
            item.RefreshFruit();
        }
        // Cleared on every release, whether or not the drop hit a hero.
        isDrag = false;
    }
}
