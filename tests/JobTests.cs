/*
 * Drives each player action end to end on the scene that GameTest builds. A test clicks handlers,
 * drops cards through Drop, and advances time either with Frames, at 0.1 s a frame, or with Steps,
 * one clock call each. It then checks labels, panels and the model. Each step adds 10 to gameTime,
 * and the labels read gameTime as minutes of the day, so 360 shows as 06:00 and two steps give
 * 380. Restart rebuilds the scene over the same account folder, which is how the tests check what
 * survives a relaunch.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>One test a job, through the scene the host builds, its handlers, frames and drops.</summary>
public class JobTests : GameTest
{
    /// <summary>
    /// Continue appears only after a named run has taken one clock step and the program has been
    /// started again over the same folder.
    /// </summary>
    [Fact]
    public void Start_LoadsToTheStartPanel_WithContinueOnlyForASavedRun()
    {
        Assert.True(start.gameObject.activeSelf);
        Assert.StartsWith("version: ", start.verLabel.text);
        Assert.False(start.continuGameBtn.activeSelf);
        Assert.False(main.gameObject.activeSelf);

        NewRun();
        Steps(1);
        Restart();
        Assert.True(start.continuGameBtn.activeSelf);
    }

    [Fact]
    public void NewGame_StartsAtSix_AndAsksBeforeReplacingASavedRun()
    {
        start.Click_StartGame();
        Assert.False(start.gameObject.activeSelf);
        Assert.True(main.gameObject.activeSelf);
        Assert.Equal(360, game.gameTime);
        Assert.Equal(3, Cards().Count);
        // The name is confirmed with whatever the input holds. One step follows, after which the
        // restart below still holds account.datainfo.
        main.Click_ChangeName();
        Steps(1);

        Restart();
        start.Click_StartGame();
        // With a saved run, starting a new game first shows a confirmation. Cancel keeps the save
        // and stays on the start panel. OK clears the save and the history and starts again at
        // 360.
        Assert.True(start.messageObj.activeSelf);
        start.Click_StartGame_Cancel();
        Assert.False(start.messageObj.activeSelf);
        Assert.True(start.gameObject.activeSelf);
        Assert.NotNull(account.datainfo);

        start.Click_StartGame();
        start.Click_StartGame_Ok();
        Assert.Equal(360, game.gameTime);
        Assert.Null(account.datainfo);
        Assert.Empty(account.historyGroupEntity);
    }

    [Fact]
    public void Naming_AppliesTheNameAndStartsTheClockAndTheGuides()
    {
        start.Click_StartGame();
        Assert.True(main.changeNamePanel.activeSelf);
        Assert.False(main.randomBtn.activeSelf);
        // While the name panel is open, 20 frames (2 seconds) leave the clock at 360.
        Frames(20);
        Assert.Equal(360, game.gameTime);

        main.input.value = "星辰";
        main.Click_ChangeName();
        Assert.False(main.changeNamePanel.activeSelf);
        Assert.Equal("星辰(3/4)", main.nameLabel.text);
        Assert.Equal("第1天 06:00", main.timeLabel.text);
        Assert.True(main.guidPanel.guides[0].gameObject.activeSelf);
        Assert.False(main.guidPanel.guides[1].gameObject.activeSelf);
        // Twelve frames of 0.1 s after naming give one step of 10, from 360 to 370.
        Frames(12);
        Assert.Equal(370, game.gameTime);
    }

    [Fact]
    public void Time_RunsByFramesAndBackgroundClicks_ShowingProgressAndSortingByLevel()
    {
        NewRun();
        Frames(12);
        Assert.Equal("第1天 06:10", main.timeLabel.text);
        // Once 1.2 s of frames have reached 06:10, three more frames and two background clicks are
        // expected to bring only one more step, to 06:20.
        Frames(3);
        main.Click_BackGroud();
        main.Click_BackGroud();
        Assert.Equal("第1天 06:20", main.timeLabel.text);

        var hero = group.npcMap[0];
        Drop(Task(1, maxTime: 4), hero);
        Steps(1);
        // One step of a task with maxTime 4 shows as a quarter on the card's slider.
        Assert.Equal(0.25f, CardOf(hero).slider.value);

        var strongest = group.npcMap[2];
        // Raising the third hero to level 30 is expected to move its card to the first grid cell,
        // at the origin, once a step and 12 frames have passed.
        strongest._level = 30;
        Steps(1);
        Frames(12);
        Assert.Equal(Vector3.zero, CardOf(strongest).transform.localPosition);
    }

    [Fact]
    public void Task_PassedGivesFameToCompanyAndHero_ShownByTheParticles()
    {
        NewRun();
        var hero = group.npcMap[0];
        hero._level = 30;
        var missed = Task(1);
        // A drop on empty space must leave that card on the strip and no longer dragged.
        Drop(missed, null);
        Assert.False(main.scrollEventPanel.objs.Single(o => o.info.EventEntity == missed).isDrag);
        Drop(Task(3, rare: 1), hero);
        var card = CardOf(hero);
        Assert.Equal("讨伐山贼", card.eventNameLabel.text);
        // A level 30 hero on a level 3 task shows 100%, and the label keeps its trailing space.
        Assert.Equal("100% ", card.eventLabelLabel.text);

        Steps(2);
        Assert.Equal("成功", card.eventLabelLabel.text);
        // The company and the hero gain the same fames, 40 of the first kind and 2 of the second,
        // and the level bar reads 40 of 200.
        Assert.Equal(new ulong[] { 40, 2, 0, 0, 0 }, group.fames);
        Assert.Equal(new ulong[] { 40, 2, 0, 0, 0 }, hero.fames);
        Assert.Equal("讨伐山贼", hero.maxEventName);
        Assert.Equal("1/1", hero.passEventCount + "/" + hero.eventCount);
        Assert.Equal("40/200", main.levelSliderLabel.text);

        // With the clock stopped, 25 frames let the particles carry the fame to the labels without
        // further steps. A step after that returns the hero to Idle.
        game.isStop = true;
        Frames(25);
        Assert.Equal("平民：40", main.fameLabels[0].text);
        Assert.Equal("贵族：2", main.fameLabels[1].text);
        Steps(1);
        Assert.Equal(EventState.Idle, hero.eventEntity.state);
    }

    [Fact]
    public void Recruit_AddsTheRecruitedHerosCard()
    {
        NewRun();
        var hero = group.npcMap[0];
        hero._level = 30;
        var recruit = NpcEntity.NewHero();
        Drop(new EventEntity(null, EventState.Recruit) { recruitHero = recruit, eventLevel = 1, maxTime = 3 }, hero);
        // A recruit task shows the recruit's head on the working card. After three steps, its
        // maxTime, the new hero joins with a fourth card.
        Assert.True(CardOf(hero).eventHead.activeSelf);

        Steps(3);
        Assert.Contains(recruit, group.npcMap);
        Assert.Equal(recruit.name, CardOf(recruit).nameLabel.text);
        Assert.Equal(4, Cards().Count);
    }

    [Fact]
    public void Training_RaisesTheHerosLevel()
    {
        NewRun();
        var hero = group.npcMap[0];
        hero.tagid = 0;
        int level = hero.level;
        Drop(new EventEntity(null, EventState.Training) { maxTime = 5 }, hero);
        Assert.Equal("训练", CardOf(hero).otherEventLabel.text);

        // Five steps, the training's maxTime, raise the level by exactly one, and the card's LV
        // label follows.
        Steps(5);
        Assert.Equal(level + 1, hero.level);
        Assert.Equal("LV." + (level + 1), CardOf(hero).levelLabel.text);
    }

    [Fact]
    public void Items_PotionCrystalAndFruitsChangeTheHero()
    {
        NewRun();
        var hero = group.npcMap[0];
        var card = CardOf(hero);
        int hp = hero.hp;
        // Item drops act at once, without steps. A Heart adds 10 hp and shows the hp tween, which
        // is hidden again 30 frames later.
        Drop(new EventEntity(null, EventState.Heart), hero);
        Assert.Equal(hp + 10, hero.hp);
        Assert.Equal((hp + 10).ToString(), card.hpLabel.text);
        Assert.True(card.hpUpTween.gameObject.activeSelf);

        hero.talent = 35;
        // Tear adds 10 talent, from 35 to 45, and the test expects the star at index 4 shown and
        // the one at index 5 hidden.
        Drop(new EventEntity(null, EventState.Tear), hero);
        Assert.Equal(45, hero.talent);
        Assert.True(card.stars[4].gameObject.activeSelf);
        Assert.False(card.stars[5].gameObject.activeSelf);

        var fruits = new[] { EventState.RedF, EventState.GreenF, EventState.WhiteF, EventState.BrownF, EventState.BlueF };
        var colors = new[] { Color.red, Color.green, Color.white, new Color(0.41f, 0.15f, 0.0f), Color.blue };
        // Each fruit sets fruitid to its place in the list plus one and tints the fruit sprite.
        // Brown has no named colour, so its values are written out.
        for (int i = 0; i < fruits.Length; i++)
        {
            Drop(new EventEntity(null, fruits[i]), hero);
            Assert.Equal(i + 1, hero.fruitid);
            Assert.True(card.fuitSprite.gameObject.activeSelf);
            Assert.Equal(colors[i], card.fuitSprite.color);
        }
        // Used items leave both the controller's list and the strip.
        Assert.Empty(game.scrollEventControler.eventinfos);
        Assert.Empty(main.scrollEventPanel.objs);
        Frames(30);
        Assert.False(card.hpUpTween.gameObject.activeSelf);
    }

    [Fact]
    public void QuitEvent_LeavesTheHeroIdle()
    {
        NewRun();
        var hero = group.npcMap[0];
        Drop(Task(1), hero);
        var card = CardOf(hero);
        Assert.True(card.eventobj.activeSelf);

        // Quitting from the card ends the task at once and shows the card as free.
        card.QuitEvent();
        Assert.Equal(EventState.Idle, hero.eventEntity.state);
        Assert.False(card.eventobj.activeSelf);
        Assert.Equal("空闲", card.otherEventLabel.text);
    }

    [Fact]
    public void HeroDetails_ShowLevelTagsRecordAndFames_AndStopTheClock()
    {
        NewRun();
        group.groupLevel = 3;
        var hero = group.npcMap[0];
        hero._level = 2;
        hero.tagid = 1;
        hero.workTagid = 11;
        hero.raceTagid = 0;
        hero.eventCount = 2;
        hero.passEventCount = 1;
        hero.fames[0] = 40;
        hero.maxEventLevel = 3;
        hero.maxEventName = "讨伐山贼";
        // A click on the card opens the details and stops the clock until the panel closes.
        CardOf(hero).gameObject.SendMessage("OnClick");
        var panel = main.npcinfoPanel;
        Assert.True(panel.gameObject.activeSelf);
        Assert.True(game.isStop);
        Assert.Equal("LV.2 + 2", panel.levelLabel.text);
        Assert.Equal(hero.hp.ToString(), panel.hpLabel.text);
        Assert.Equal("勇敢", panel.tagLabel.text);
        Assert.Equal("剑士", panel.tag2Label.text);
        Assert.Equal("普通人类\n无所畏惧。\n擅长用剑。\n", panel.npcdesLabel.text);
        // One passed of two events shows as 1/2 and 50%. The second fame kind, at 0, is expected
        // hidden.
        Assert.Equal("1/2", panel.exeEventLabel.text);
        Assert.Equal("50%", panel.eventRateLabel.text);
        Assert.Equal("40", panel.fameLabels[0].text);
        Assert.False(panel.fameObjs[1].activeSelf);
        Assert.Equal("讨伐山贼LV.3", panel.maxEventLabel.text);
        Assert.True(panel.destoryObj.activeSelf);
        panel.ClickTag2();
        Assert.Equal("剑士:擅长用剑。", panel.tagdesLabel.text);
        panel.ClosePanel();
        Assert.False(game.isStop);

        var recruit = NpcEntity.NewHero();
        // The same panel opens for a recruit offered on the strip, and for that hero it hides the
        // dismiss button.
        game.scrollEventControler.eventinfos.Add(new ScrollEventControler.ScrollEventInfo { EventEntity = new EventEntity(null, EventState.Recruit) { recruitHero = recruit } });
        recruit.groupEntity = group;
        main.UpdateFunction();
        main.scrollEventPanel.objs[0].gameObject.SendMessage("OnClick");
        Assert.Equal(recruit.name, panel.nameLabel.text);
        Assert.False(panel.destoryObj.activeSelf);
    }

    [Fact]
    public void Dismiss_FromTheDetailsOrByTheDismissItem_SlidesTheCardOut()
    {
        NewRun();
        var hero = group.npcMap[0];
        var card = CardOf(hero);
        card.gameObject.SendMessage("OnClick");
        // Dismissing moves the hero to removedNpcData, records the current gameTime as endTime and
        // restarts the clock.
        main.npcinfoPanel.Click_Destory();
        Assert.DoesNotContain(hero, group.npcMap);
        Assert.Contains(hero, group.removedNpcData);
        Assert.Equal(game.gameTime, hero.endTime);
        Assert.False(game.isStop);
        var x = card.transform.localPosition.x;
        // The card slides for a few frames and is gone from Cards within 2.5 seconds; Cards skips
        // any card at x of 5000 or more.
        Frames(5);
        Assert.NotEqual(x, card.transform.localPosition.x);
        Frames(20);
        Assert.DoesNotContain(card, Cards());

        var other = group.npcMap[0];
        var item = UnityEngine.Object.FindObjectOfType<DestoryNpcUIObj>();
        var place = item.transform.localPosition;
        // The dismiss item does nothing when released on empty space. It dismisses the hero whose
        // card it lands on, and it returns to its place.
        item.DragOnto(null);
        Assert.Contains(other, group.npcMap);
        item.DragOnto(CardOf(other).gameObject);
        Assert.DoesNotContain(other, group.npcMap);
        Assert.Equal(place, item.transform.localPosition);
    }

    [Fact]
    public void LevelUp_FollowsFame_AndLevelTenOpensTheVictoryPanel()
    {
        NewRun();
        group.fames[0] = 200;
        // 200 fame of the first kind lifts the company to level 3 in one step, and recordTime then
        // holds 370 twice.
        Steps(1);
        Assert.Equal(3, group.groupLevel);
        Assert.Equal(new List<int> { 370, 370 }, group.recordTime);
        Assert.Equal("精英", main.levelLabel.text);
        Assert.Equal("勇者之家(3/5)", main.nameLabel.text);
        Assert.False(main.gamePassedPanel.gameObject.activeSelf);

        group.groupLevel = 9;
        group.fames[4] = 10;
        // From level 9, fame of the fifth kind reaches level 10 at the next step. That opens the
        // victory panel and shows MAX on the level bar.
        Steps(1);
        Assert.Equal(10, group.groupLevel);
        Assert.True(main.gamePassedPanel.gameObject.activeSelf);
        Assert.Equal("MAX", main.levelSliderLabel.text);
        main.gamePassedPanel.ClosePanel();
        Assert.False(main.gamePassedPanel.gameObject.activeSelf);
    }

    [Fact]
    public void Rank_OrdersPastRunsByTheTimeTheyReachedLevelTen()
    {
        foreach (var (name, last) in new[] { ("慢", 900), ("快", 500) })
            account.historyGroupEntity.Add(new PowerGroupEntity { groupName = name, recordTime = Enumerable.Range(1, 8).Append(last).ToList() });
        start.Click_Rank();
        var rows = Rows();
        Assert.Equal(new[] { "快", "慢" }, rows.Select(r => r.groupName.text));
        Assert.Equal("1", rows[0].idLabel.text);
        Assert.Equal("第1天 08:20", rows[0].timeLabel.text);
        start.rankPanel.ClosePanel();
        Assert.False(start.rankPanel.gameObject.activeSelf);
    }


    [Fact]
    public void Guides_ShowUntilTheirEndEvent_AndNotAgain()
    {
        NewRun();
        var guides = main.guidPanel.guides.Select(g => g.gameObject).ToList();
        // The three guides follow one another. A background click ends the first and closing
        // settings ends the second. Each ended guide is stored in guideList by its number,
        // counting from 1.
        Assert.Equal(new[] { true, false, false }, guides.Select(g => g.activeSelf));
        Frames(3);
        main.Click_BackGroud();
        Assert.Equal(new[] { false, true, false }, guides.Select(g => g.activeSelf));
        main.Click_Setting();
        main.settingPanel.ClosePanel();
        Assert.Equal(new[] { false, false, true }, guides.Select(g => g.activeSelf));
        Assert.Equal(new List<int> { 1, 2 }, account.guideList);

        Restart();
        // After a restart, continuing shows only the third guide again, and using an item on a
        // hero ends it.
        start.Click_ContinueGame();
        guides = main.guidPanel.guides.Select(g => g.gameObject).ToList();
        Assert.Equal(new[] { false, false, true }, guides.Select(g => g.activeSelf));
        Drop(new EventEntity(null, EventState.Heart), group.npcMap[0]);
        Assert.False(guides[2].activeSelf);
        Assert.Equal(new List<int> { 1, 2, 3 }, account.guideList);
    }

    [Fact]
    public void Settings_StopTheClock_AndResetClearsTheAccount()
    {
        NewRun();
        account.historyGroupEntity.Add(new PowerGroupEntity());
        main.Click_Setting();
        Assert.True(main.settingPanel.gameObject.activeSelf);
        // Opening settings stops the clock, and closing the panel restarts it.
        Assert.True(game.isStop);
        main.settingPanel.ClosePanel();
        Assert.False(game.isStop);

        // Resetting clears the history and the guides, and starts over at 360 with the name panel
        // and three cards. A later restart offers no Continue.
        main.Click_ResetGameinfo();
        Assert.Empty(account.historyGroupEntity);
        Assert.Empty(account.guideList);
        Assert.Equal(360, game.gameTime);
        Assert.True(main.changeNamePanel.activeSelf);
        Assert.Equal(3, Cards().Count);
        // Calling AddHero on the model alone adds a card, so the screen follows the group.
        group.AddHero(NpcEntity.NewHero());
        Assert.Equal(4, Cards().Count);
        Restart();
        Assert.False(start.continuGameBtn.activeSelf);
        Assert.Empty(account.historyGroupEntity);
    }

    [Fact]
    public void Continue_ResumesTheSavedRun()
    {
        NewRun("远征队");
        var hero = group.npcMap[0];
        Drop(Task(1, maxTime: 3), hero);
        Steps(2);
        var names = group.npcMap.Select(n => n.name).ToList();

        Restart();
        start.Click_ContinueGame();
        Assert.False(start.gameObject.activeSelf);
        // Two steps from 360 give 380 after the reload. The names, the links between hero, task
        // and group, and the task's progress of 2 all come back, and one more step finishes the
        // maxTime 3 task.
        Assert.Equal(380, game.gameTime);
        Assert.Equal(names, group.npcMap.Select(n => n.name));
        Assert.Equal("远征队(3/4)", main.nameLabel.text);
        Assert.Equal(3, Cards().Count);
        hero = group.npcMap[0];
        Assert.Same(hero, hero.eventEntity.owner);
        Assert.Same(group, hero.groupEntity);
        Assert.Equal(5, group.fames.Count);
        Assert.Equal(2, hero.eventEntity.time);
        Steps(1);
        Assert.Equal(1, hero.eventCount);
    }

    [Fact]
    public void ChooseHero_OffersHeroes_AndAddsTheClickedOneOrOneAfterMaxTime()
    {
        NewRun();
        // The panel is looked up as the only ChooseNpcPanel among main's direct children.
        var panel = Enumerable.Range(0, main.transform.childCount).Select(i => main.transform.GetChild(i).GetComponent<ChooseNpcPanel>()).Single(p => p != null);
        panel.OpenPanel();
        Assert.True(game.isStop);
        Assert.All(panel.objs, o => Assert.Equal(o.owner.name, o.nameLabel.text));
        var chosen = panel.objs[1].owner;
        // Clicking an offer closes the panel, restarts the clock and adds that hero with a card.
        panel.objs[1].gameObject.SendMessage("OnClick");
        Assert.False(panel.gameObject.activeSelf);
        Assert.False(game.isStop);
        Assert.Contains(chosen, group.npcMap);
        Assert.Equal(chosen.name, CardOf(chosen).nameLabel.text);

        group.groupLevel = 2;
        panel.OpenPanel();
        var offered = panel.objs.Select(o => o.owner).ToList();
        // Left alone for 305 frames (30.5 seconds), the panel closes itself and adds one of its
        // offers as the fifth hero.
        Frames(305);
        Assert.False(panel.gameObject.activeSelf);
        Assert.Equal(5, group.npcMap.Count);
        Assert.Contains(group.npcMap[4], offered);
    }

    [Fact]
    public void AuthorInfo_OpensAndCloses()
    {
        start.Click_AuthorInfo();
        Assert.True(start.authorObj.activeSelf);
        start.Click_QuitAuthorInfo();
        Assert.False(start.authorObj.activeSelf);
    }
}
