// The start's scene: builds the objects that the editor's scene and prefabs would hold, since no
// engine and no scene file are here. The tests build their scene with it too.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public static class SceneBuilder
{
    /// <summary>
    /// Public list fields named here get this many entries; every other list of parts gets five.
    /// </summary>
    static readonly Dictionary<string, int> listCounts = new Dictionary<string, int> { { "stars", 7 }, { "objs", 3 }, { "guides", 3 } };

    /// <summary>The UI root with the start panel, the main panel prefab, the card prefabs and the guides.</summary>
    public static GameStartPanel Build()
    {
        var root = new GameObject("UIRoot");
        var prefabs = new GameObject("Prefabs");
        // An inactive holder keeps the templates from printing; MainPanel and the cards are built
        // under it.
        prefabs.SetActive(false);

        // Fill creates each empty part as a child named after its field; the Under calls then move
        // some of those children beneath others.
        var card = Fill(New<NPCUIobj>("NPCUIobj", prefabs.transform));
        card.eventobj.tag = "NpcEventObj";
        Under(card.eventobj, card.eventLabelLabel, card.eventNameLabel, card.eventDengerLabel, card.eventSprite);
        Under(card.eventHead, card.headicon_bg_event, card.headicon_hear_event, card.headicon_mouse_event);
        Under(card.tagobj, card.tagLabel);
        Under(card.tag2obj, card.tag2Label);
        foreach (var tween in new[] { card.levelupTween, card.leveldownTween, card.hpdownTween, card.hpUpTween }) tween.gameObject.SetActive(false);
        var scrollCard = Fill(New<ScrollEventObj>("ScrollEventObj", prefabs.transform));
        Under(scrollCard.headobj, scrollCard.headicon_bg, scrollCard.headicon_hear, scrollCard.headicon_mouse, scrollCard.hpLabel);
        var rankRow = Fill(New<RankUIObj>("RankUIObj", prefabs.transform));

        var main = New<MainPanel>("MainPanel", prefabs.transform);
        main.gameObject.SetActive(false);
        // Set before Fill(main), which only fills null fields, so it keeps this card template
        // rather than making an empty child.
        main.npcUIObj = card.gameObject;
        main.scrollEventPanel = New<SrollEventPanel>("scrollEventPanel", main.transform);
        // Assigned before Fill of the scroll panel for the same reason: a filled field is left
        // alone.
        main.scrollEventPanel.scrollEventObj = scrollCard.gameObject;
        Fill(main.scrollEventPanel);
        Fill(main);
        main.grid.maxPerLine = 2;
        var info = main.npcinfoPanel;
        Under(info.hpObj, info.hpLabel);
        Under(info.tagobj, info.tagLabel);
        Under(info.tag2obj, info.tag2Label);
        Under(info.tagdesObj, info.tagdesLabel);
        // fameObjs and fameLabels both get the default five entries, so their indices pair up.
        for (int i = 0; i < info.fameObjs.Count; i++) Under(info.fameObjs[i], info.fameLabels[i]);
        Under(main.changeNamePanel, main.input);
        Label(main.changeNamePanel, "请输入公司的名字");
        Label(main.randomBtn, "随机");
        Label(main.settingPanel.gameObject, "设置");
        Label(main.gamePassedPanel.gameObject, "恭喜通关！");
        // Not stored anywhere; this only builds the object and its parts under the main panel.
        Fill(New<DestoryNpcUIObj>("DestoryNpcUIObj", main.transform));
        Label(main.npcinfoPanel.destoryObj, "辞退");
        var choose = Fill(New<ChooseNpcPanel>("ChooseNpcPanel", main.transform));
        Label(choose.gameObject, "选择一位英雄");
        // The guides start hidden; their own InitGuide decides when each one shows.
        main.guidPanel.guides.ForEach(guide => guide.gameObject.SetActive(false));
        string[] guideTexts = { "点击背景推进时间", "打开设置", "留意英雄的生命变化" };
        EventID[] guideEnds = { EventID.ClickTimeRun, EventID.OpenSettingPanel, EventID.HeroHpDownShow };
        // The three guides (the "guides" count) form a chain: guide 1 waits for 0 and so shows at
        // once, guide 2 waits for 1, and guide 3 waits for 2.
        for (int i = 0; i < main.guidPanel.guides.Count; i++)
        {
            var guide = main.guidPanel.guides[i];
            guide.id = i + 1;
            guide.waitGuideId = i;
            guide.endEvent = guideEnds[i];
            Label(guide.gameObject, guideTexts[i]);
        }
        // These start closed until their buttons open them.
        foreach (var panel in new GameObject[] { main.settingPanel.gameObject, main.npcinfoPanel.gameObject, main.SimpleNpcInfoPanel.gameObject, main.gamePassedPanel.gameObject, main.changeNamePanel, main.randomBtn, choose.gameObject })
            panel.SetActive(false);

        var start = New<GameStartPanel>("GameStartPanel", root.transform);
        start.mainPanelobj = main.gameObject;
        // The rank panel is a sibling of the start panel under the root, not its child.
        start.rankPanel = New<RankPanel>("RankPanel", root.transform);
        start.rankPanel.rankObj = rankRow.gameObject;
        Fill(start.rankPanel);
        // Filled after rankPanel and mainPanelobj are set, so those two are kept.
        Fill(start);
        Label(start.continuGameBtn, "继续游戏");
        Label(start.messageObj, "已有存档，开始新游戏会覆盖它，确定吗？");
        Label(start.authorObj, "作者信息");
        Label(start.rankPanel.gameObject, "排行榜");
        foreach (var panel in new GameObject[] { start.rankPanel.gameObject, start.messageObj, start.authorObj }) panel.SetActive(false);

        Fill(New<RandomMoveControler>("RandomMoveControler", root.transform));
        return start;
    }

    static T New<T>(string name, Transform parent) where T : Component
    {
        return (T)Make(typeof(T), name, parent);
    }

    static void Under(GameObject parent, params Component[] children)
    {
        // Moves the objects the components sit on, not the components themselves.
        foreach (var child in children) child.transform.parent = parent.transform;
    }

    static void Label(GameObject gameObject, string text)
    {
        // The label makes the object print its text on the screen.
        gameObject.AddComponent<UILabel>().text = text;
    }

    /// <summary>Fills the component's null public fields: objects and components as children, lists with several, curves as lines.</summary>
    static T Fill<T>(T part)
    {
        // Plain GameObjects and other non-components come back unchanged.
        if (!(part is Component component)) return part;
        foreach (var field in component.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
        {
            var type = field.FieldType;
            // A non-null value, whether set by a field initializer or assigned before the call, is
            // kept.
            if (field.GetValue(component) != null || field.IsDefined(typeof(HideInInspector))) continue;
            if (IsPart(type))
            {
                // Recursive: each new component gets its own public fields filled in turn.
                field.SetValue(component, Fill(Make(type, field.Name, component.transform)));
            }
            else if (type == typeof(AnimationCurve))
            {
                // A straight line from (0,0) to (1,1).
                field.SetValue(component, AnimationCurve.Linear(0, 0, 1, 1));
            }
            else if (type.IsGenericType && IsPart(type.GetGenericArguments()[0]))
            {
                var list = (IList)Activator.CreateInstance(type);
                int count = listCounts.TryGetValue(field.Name, out var n) ? n : 5;
                // Entries are children named after the field plus an index, for example stars0 to
                // stars6 for seven stars.
                for (int i = 0; i < count; i++) list.Add(Fill(Make(type.GetGenericArguments()[0], field.Name + i, component.transform)));
                field.SetValue(component, list);
            }
        }
        return part;
    }

    static bool IsPart(Type type)
    {
        return type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type);
    }

    /// <summary>A new child object, or the component of the type on it.</summary>
    static object Make(Type type, string name, Transform parent)
    {
        var gameObject = new GameObject(name);
        gameObject.transform.parent = parent;
        if (type == typeof(GameObject)) return gameObject;
        // Transform is already on every GameObject and can't be added, so that case returns the
        // existing one.
        return type == typeof(Transform) ? gameObject.transform : gameObject.AddComponent(type);
    }
}
