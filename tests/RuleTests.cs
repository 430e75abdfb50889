/*
 * xUnit tests that drive a run through the GameTest helpers: they drop tasks on heroes, advance
 * steps or frames, and then check hero state, card labels, the scroll strip, fame labels, rank
 * rows and the account history.
 */
using System.Linq;
using Xunit;

/// <summary>The rules that the jobs rest on.</summary>
public class RuleTests : GameTest
{
    [Fact]
    public void FailedTask_CostsHp_AndAtZeroTheHeroDiesAndLeaves()
    {
        NewRun();
        var hero = group.npcMap[0];
        hero.hp = 12;
        Drop(Task(99), hero);
        Steps(2);
        Assert.False(hero.eventEntity.isPass);
        // A start of 12 hp falling to 7 means a failed task costs 5 hp.
        Assert.Equal(7, hero.hp);
        Assert.Equal("失败", CardOf(hero).eventLabelLabel.text);
        Assert.Equal(0, hero.eventRate);

        // With 5 hp left, the next failure lands exactly on 0.
        hero.hp = 5;
        Steps(1);
        Drop(Task(99), hero);
        Steps(2);
        Assert.Equal(0, hero.hp);
        Assert.Equal(EventState.Dead, hero.eventEntity.state);
        Assert.Equal("阵亡", CardOf(hero).otherEventLabel.text);
        // The dead hero stays in npcMap until one more step moves it to removedNpcData.
        Steps(1);
        Assert.DoesNotContain(hero, group.npcMap);
        Assert.Contains(hero, group.removedNpcData);

        main.npcinfoPanel.OpenPanel(hero);
        Assert.False(main.npcinfoPanel.hpObj.activeSelf);
        Assert.Equal("1天6时~1天7时", main.npcinfoPanel.workTimeLabel.text);
    }

    [Fact]
    public void Recruit_JoinsOnlyBelowTheLevelsHeroCount()
    {
        NewRun();
        // An extra hero is added before the recruit task is dropped, and the recruit must then
        // stay out of npcMap.
        group.AddHero(NpcEntity.NewHero());
        var hero = group.npcMap[0];
        hero._level = 30;
        var recruit = NpcEntity.NewHero();
        Drop(new EventEntity(null, EventState.Recruit) { recruitHero = recruit, eventLevel = 1, maxTime = 1 }, hero);
        Steps(1);
        Assert.True(hero.eventEntity.isPass);
        Assert.DoesNotContain(recruit, group.npcMap);
        // The four cards show that the recruit added no card even though the task passed.
        Assert.Equal(4, Cards().Count);
    }

    [Fact]
    public void ScrollStrip_CardsAgeAndFallOff_OneNewCardEachStep()
    {
        NewRun();
        Steps(10);
        var infos = game.scrollEventControler.eventinfos;
        // After 10 steps the strip holds 8 cards, oldest first, with ages 7 down to 0.
        Assert.Equal(Enumerable.Range(0, 8).Reverse(), infos.Select(i => i.age));
        main.UpdateFunction();
        Assert.Equal(8, main.scrollEventPanel.objs.Count);
        var oldest = infos[0];
        // A card's x position is its age times cellWidth, so the oldest sits 7 cells along.
        Assert.Equal(7 * main.scrollEventPanel.cellWidth, main.scrollEventPanel.objs.Single(o => o.info == oldest).transform.localPosition.x);

        // One more step pushes the oldest card off while a new card keeps the count at 8.
        Steps(1);
        main.UpdateFunction();
        Assert.DoesNotContain(main.scrollEventPanel.objs, o => o.info == oldest);
        Assert.Equal(8, main.scrollEventPanel.objs.Count);
    }

    [Fact]
    public void PassedTask_ShowsItsFameOnce_HoweverOftenTheCardRefreshes()
    {
        NewRun();
        var hero = group.npcMap[0];
        hero._level = 30;
        Drop(Task(3), hero);
        Steps(2);
        // The card refresh and InitNpcs, then 25 paused frames, must leave each fame label equal
        // to the stored fame.
        CardOf(hero).RefreshObj();
        main.InitNpcs();
        game.isStop = true;
        Frames(25);
        Assert.Equal("平民：" + group.fames[0], main.fameLabels[0].text);
        Assert.Equal("贵族：" + group.fames[1], main.fameLabels[1].text);
    }

    [Fact]
    public void Rank_AfterAResetShowsOnlyTheAccountsRuns()
    {
        account.historyGroupEntity.Add(new PowerGroupEntity { groupName = "旧", recordTime = Enumerable.Range(1, 9).ToList() });
        start.Click_Rank();
        // A history run with nine records appears as one rank row.
        Assert.Single(Rows());
        start.rankPanel.ClosePanel();
        NewRun();
        main.Click_ResetGameinfo();
        start.Click_Rank();
        Assert.Empty(Rows());
    }

    [Fact]
    public void NewGame_KeepsTheOldRunInHistoryOnlyWithNineRecords()
    {
        NewRun("第一");
        group.recordTime.AddRange(Enumerable.Range(1, 9));
        Steps(1);
        start.Click_StartGame_Ok();
        var kept = Assert.Single(account.historyGroupEntity);
        Assert.Equal("第一", kept.groupName);
        // The kept run goes into history with its npcMap emptied.
        Assert.Empty(kept.npcMap);

        main.Click_ChangeName();
        // With only eight records, this run is not added to the history.
        group.recordTime.AddRange(Enumerable.Range(1, 8));
        Steps(1);
        start.Click_StartGame_Ok();
        Restart();
        Assert.Single(account.historyGroupEntity);
    }

}
