/*
 * Plays battles that have task ids in info.tasks and checks where the task commands fall in the
 * output. These are ComStory, ComGuide, ComTeachTask, ComPlayEffect and ComCreateRoles. Positions
 * are compared with indexes of turn markers such as ComStartFight, ComStartAction,
 * ComWaitInputSkill and the last ComStopAction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GameProto;
using HotUpdateScripts;
using Xunit;
using static HotUpdateScripts.Tests.TestBattle;

namespace HotUpdateScripts.Tests
{
    public class EventTests
    {
        [Fact]
        public void GlobalEventsRunTheirExecutions()
        {
            var strong = Role(1, "H004", 130, 10001);
            // Red rid 1 has 5000 attack and rid 2 has only 1000 health. Red also has backup rid 5
            // with skill 90011, so the run includes a death and a backup entering the fight.
            strong.property["atk"] = 5000;
            var fragile = Role(2, "H004", 90, 10001);
            fragile.currhp = fragile.property["hp"] = 1000;
            var info = Info(new List<BattleRole> { strong, fragile }, new List<BattleRole> { Role(11, "H004", 120, 10001), Role(12, "H004", 80, 10001) });
            info.redflist[0].backupteam.Add(Role(5, "H004", 100, 10001, 90011));
            info.tasks = new[] { 101, 102, 103, 104, 105, 106, 15 };

            var cmds = Play(info, "10001 11\n10001 2\n");

            int Index(Func<object, bool> match) => cmds.FindIndex(c => match(c));
            // Story 9001 must come right after ComStartFight, and guide 7001 right before the
            // first input wait.
            Assert.Equal(Index(c => c is ComStartFight) + 1, Index(c => c is ComStory s && s.storyId == 9001));
            Assert.Equal(Index(c => c is ComWaitInputSkill) - 1, Index(c => c is ComGuide g && g.guideId == 7001));
            var starts = cmds.Select((c, i) => (c, i)).Where(x => x.c is ComStartAction).Select(x => x.i).ToList();
            int effect = Index(c => c is ComPlayEffect p && p.effectName == "global_buff" && p.side == 1);
            Assert.InRange(effect, starts[1], starts[2]);
            // The global effect for side 1 falls between the second and third turn starts. It must
            // come after two 30002 buff commands in that span.
            Assert.Equal(2, cmds.Skip(starts[1]).Take(effect - starts[1]).Count(c => c is ComMondifyBuff b && b.buffId == 30002));
            // Task 101 reports its counts in order, first 1 and then 2.
            Assert.Equal(new[] { 1, 2 }, cmds.OfType<ComTeachTask>().Where(t => t.id == 101).Select(t => t.count));
            var create = cmds.OfType<ComCreateRoles>().Single();
            Assert.Equal(new[] { 5 }, create.roles.Select(r => r.tid));
            // The first attack after the backup is created uses 90011, and rid 5 later attacks
            // with 10001.
            Assert.Equal(90011, cmds.Skip(cmds.IndexOf(create)).OfType<ComSkillAtk>().First().skillid);
            Assert.Contains(cmds.Skip(cmds.IndexOf(create)), c => c is ComSkillAtk a && a.from == 5 && a.skillid == 10001);
            // The task 15 report and story 9002 come after the last stop, before red's
            // ComEndFight.
            var end = cmds.Skip(cmds.FindLastIndex(c => c is ComStopAction)).ToList();
            Assert.Contains(end, c => c is ComTeachTask t && t.id == 15);
            Assert.Contains(end, c => c is ComStory s && s.storyId == 9002);
            Assert.Equal(1, Assert.IsType<ComEndFight>(end.Last()).winSide);
        }

        [Fact]
        public void FightEndChecksHoldBackTheirEventsOnALoss()
        {
            var fragile = Role(1, "H004", 90, 10001);
            fragile.currhp = fragile.property["hp"] = 1000;
            // Red is a single 1000-health role facing a faster enemy, so red loses. Task 106 then
            // must produce no teach or story commands at all.
            var info = Info(new List<BattleRole> { fragile }, new List<BattleRole> { Role(11, "H004", 120, 10001) });
            info.tasks = new[] { 106 };

            var cmds = Play(info);

            Assert.Equal(2, Assert.IsType<ComEndFight>(cmds.Last()).winSide);
            Assert.DoesNotContain(cmds, c => c is ComTeachTask || c is ComStory);
        }
    }
}
