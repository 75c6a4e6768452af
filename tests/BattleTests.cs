/*
 * Runs whole battles through the TestBattle helpers and checks the ordered list of command objects
 * they return. Info and Role build a BattleInfo. Play runs it to the end, reading an input script
 * one line per waited turn: a skill id and target rid, a blank line, or "surrender". Play can also
 * write the runner's text to a StringWriter, and one overload returns the transfer object with the
 * commands as an out argument. Start stops instead at the first pending ComWaitInputSkill, so
 * single calls such as OnFightCmdInput can be tested on their own.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GameProto;
using HotUpdateScripts;
using Xunit;
using static HotUpdateScripts.Tests.TestBattle;

namespace HotUpdateScripts.Tests
{
    public class BattleTests
    {
        [Fact]
        public void ExampleBattlePlaysToAWinner()
        {
            var output = new StringWriter();

            // With an empty input script the run still has to end in a ComEndFight, so turns go on
            // without any typed choice.
            var cmds = Play(LoadExample(), "", output);

            var end = Assert.IsType<ComEndFight>(cmds.Last());
            // A winSide of 1 or 2 means one side won; any other value fails the test.
            Assert.Contains(end.winSide, new[] { 1, 2 });
            Assert.True(end.totalRound > 0);
            Assert.InRange(end.RedDeath, 0, 3);
            Assert.IsType<ComInitFight>(cmds[0]);
            Assert.Contains("战斗结束：胜方", output.ToString());
        }

        [Fact]
        public void RolesActInOrderOfSpeed()
        {
            // Speeds are 100 and 140 for red rids 1 and 2, and 120 and 90 for blue rids 11 and 12.
            var info = Info(new List<BattleRole> { Role(1, "H004", 100, 10001), Role(2, "H004", 140, 10001) },
                new List<BattleRole> { Role(11, "H004", 120, 10001), Role(12, "H004", 90, 10001) });
            // Dropping rid 12 to 3000 current health makes it the expected target of the first
            // attack, which comes from rid 2.
            info.buleflist[0].team[1].currhp = 3000;

            var cmds = Play(info);

            var order = cmds.OfType<ComStartAction>().Take(4).Select(c => c.from);
            // Turns go in falling speed across both sides: 140, 120, 100, 90.
            Assert.Equal(new[] { 2, 11, 1, 12 }, order);
            Assert.Equal(12, cmds.OfType<ComSkillAtk>().First().target);
        }

        [Fact]
        public void ATypedSkillAndTargetAreUsed()
        {
            var info = Info(new List<BattleRole> { Role(1, "H004", 130, 10001, 10002) },
                new List<BattleRole> { Role(11, "H004", 100, 10001), Role(12, "H004", 90, 10001) });

            // The typed line names the skill and then the target, so rid 12 is hit even though rid
            // 11 is also alive.
            var cmds = Play(info, "10001 12\n");

            var first = cmds.OfType<ComSkillAtk>().First();
            Assert.Equal(10001, first.skillid);
            Assert.Equal(12, first.target);
        }

        [Fact]
        public void AnUnknownSkillIsRejectedAndAskedAgain()
        {
            var info = Info(new List<BattleRole> { Role(1, "H004", 130, 10001, 10002) },
                new List<BattleRole> { Role(11, "H004", 100, 10001) });
            var output = new StringWriter();

            // The role knows only 10001 and 10002, so 10005 is refused for not being owned and
            // 99999 as an unknown skill. The blank line then lets the default choice go ahead,
            // which the assertion expects to be 10002.
            var cmds = Play(info, "10005 11\n99999 11\n\n", output);

            Assert.Contains("角色没有技能 10005", output.ToString());
            Assert.Contains("指令被拒绝：技能 99999", output.ToString());
            Assert.Equal(10002, cmds.OfType<ComSkillAtk>().First().skillid);
        }

        [Theory]
        [InlineData(10002, "10002 11\n\n10002 11\n10001 11\n", "技能冷却中 10002", 3, 11)]
        [InlineData(10017, "10017 11\n10009 1\n10001 1\n", "沉默中只能普攻 10001", 2, 1)]
        public void ASkillCoolingDownOrSilencedIsRefusedAndAskedAgain(int redSkill, string input, string refusal, int round, int target)
        {
            var info = Info(new List<BattleRole> { Role(1, "H004", 130, 10001, redSkill) },
                new List<BattleRole> { Role(11, "H004", 100, 10001, 10009) });
            var output = new StringWriter();

            var cmds = Play(info, input, output);

            Assert.Contains(refusal, output.ToString());
            // Skips to the wait of the given round and takes the first attack after it. That
            // attack must be the fallback normal attack 10001, played after the refused request.
            var played = cmds.SkipWhile(c => !(c is ComWaitInputSkill w && w.curRound == round)).OfType<ComSkillAtk>().First();
            Assert.Equal((10001, target), (played.skillid, played.target));
        }

        [Fact]
        public void AStaleRoundIsRejected()
        {
            var info = Info(new List<BattleRole> { Role(1, "H004", 130, 10001) }, new List<BattleRole> { Role(11, "H004", 100, 10001) });
            // Start leaves the battle waiting, and the head of scene.Pending is the
            // ComWaitInputSkill that the next input has to match.
            var (transfer, fight, scene) = Start(info);
            var wait = FightCmdUtil.PasreCmd<ComWaitInputSkill>(scene.Pending.Peek());
            // A nullable flag makes the assertion also fail if the callback never runs, because
            // Assert.False rejects null.
            bool? accepted = null;

            // The command claims the next round, which is not the one being waited on, so the
            // transfer refuses it.
            transfer.OnFightCmdInput(FightCmdUtil.GetBattleCmd(new ComWaitInputSkill { side = 1, curRound = wait.curRound + 1, auto = true }), res => accepted = res);

            Assert.False(accepted);
            // A refused input must not be recorded in the state's input list.
            Assert.Empty(transfer.GetStateInfo().inputCmds);
        }

        [Fact]
        public void SurrenderEndsTheBattleForTheOtherSide()
        {
            var info = Info(new List<BattleRole> { Role(1, "H004", 130, 10001) }, new List<BattleRole> { Role(11, "H004", 100, 10001) });
            info.tasks = new[] { 106 };

            // A surrender before any attack gives the win to side 2, and no ComSkillAtk is ever
            // emitted.
            var cmds = Play(info, "surrender\n");

            var end = Assert.IsType<ComEndFight>(cmds.Last());
            Assert.Equal(2, end.winSide);
            Assert.Empty(cmds.OfType<ComSkillAtk>());
        }

        [Fact]
        public void WhenAWaveIsWipedTheNextWaveEnters()
        {
            var second = new List<BattleRole> { Role(21, "H004", 100, 10001) };
            // The third list becomes the second blue wave. Rid 25 is added as its backup, and
            // red's attack is raised to 5000 so each wave falls quickly.
            var info = Info(new List<BattleRole> { Role(1, "H004", 130, 10001, 10005) }, new List<BattleRole> { Role(11, "H004", 100, 10001) }, second);
            info.buleflist[1].backupteam.Add(Role(25, "H004", 100, 10001));
            info.buleflist[1].leadpos = 1;
            second[0].captainSkill = 90002;
            info.redflist[0].team[0].property["atk"] = 5000;

            var transfer = Play(info, "", out var cmds);

            Assert.Contains(cmds, c => c is ComDeleteRole d && d.to == 11);
            var wave2 = cmds.OfType<ComInitFight>().Last();
            Assert.Equal(2, wave2.curWave);
            Assert.Equal(new[] { 21 }, wave2.roles.Select(r => r.tid));
            // After the second wave's ComInitFight, rid 21 must get buff 30014; the only change to
            // that role is the captain skill set above.
            Assert.Contains(cmds.Skip(cmds.IndexOf(wave2)), c => c is ComMondifyBuff b && b.to == 21 && b.buffId == 30014);
            Assert.Contains(cmds, c => c is ComSkillAtk atk && atk.from == 1 && atk.target == 21);
            // The backup role never entered the field, so it is still listed in EnemyBackup when
            // the battle ends.
            Assert.Equal(new[] { 25 }, ((FightBase)transfer.Logic).EnemyBackup.Select(r => r.tid));
            Assert.Equal(1, Assert.IsType<ComEndFight>(cmds.Last()).winSide);
        }

        [Fact]
        public void TheRecordHoldsTheInfoAndEveryCommand()
        {
            var info = Info(new List<BattleRole> { Role(1, "H004", 130, 10001) }, new List<BattleRole> { Role(11, "H004", 100, 10001) });
            var transfer = Play(info, "", out _);

            // Serializing and then deserializing the state means the checks cover only what
            // survives the protobuf round trip.
            var state = FightCmdUtil.ProtoDeSerialize<BattleStateInfo>(FightCmdUtil.ProtoSerialize(transfer.GetStateInfo()));

            Assert.Equal("test", state.info.id);
            // Output commands are numbered 1, 2, 3 and so on with no gaps, in the order they were
            // emitted.
            Assert.Equal(Enumerable.Range(1, state.outCmds.Count).Select(i => (uint)i), state.outCmds.Select(c => c.index));
            Assert.NotEmpty(state.inputCmds);
            Assert.All(state.inputCmds, c => Assert.Equal(nameof(ComWaitInputSkill), c.cmdtype));

            var (started, _, scene) = Start(info);
            // In a battle that has only just started, the pending wait is already the last
            // recorded output command, so it gets its index before input arrives.
            Assert.Equal(scene.Pending.Peek().index, started.GetStateInfo().outCmds.Last().index);
        }
    }
}
