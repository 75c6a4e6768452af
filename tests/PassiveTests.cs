using System.Collections.Generic;
using System.Linq;
using GameProto;
using HotUpdateScripts;
using Xunit;
using static HotUpdateScripts.Tests.TestBattle;

namespace HotUpdateScripts.Tests
{
    public class PassiveTests
    {
        /// <summary>
        /// 红方1号带战前被动，与更快的蓝方11号对战，直到第一次有人阵亡前的指令
        /// </summary>
        private static List<object> Fight(int redSpeed, params int[] redSkills)
        {
            // Blue 11 runs at speed 115, so a red speed of 100 lets blue act first and 130 lets
            // red act first.
            var info = Info(new List<BattleRole> { Role(1, "H004", redSpeed, redSkills) }, new List<BattleRole> { Role(11, "H004", 115, 10001) });
            return Play(info);
        }

        /// <summary>
        /// Returns the commands from the nth start of that role's action up to, but not including,
        /// the next stop.
        /// </summary>
        private static List<object> Turn(List<object> cmds, int from, int nth = 0)
        {
            int start = cmds.Select((c, i) => (c, i)).Where(x => x.c is ComStartAction a && a.from == from).ElementAt(nth).i;
            int end = cmds.FindIndex(start, c => c is ComStopAction);
            return cmds.GetRange(start, end - start);
        }

        [Fact]
        public void CallSkillPassiveHealsWhenHit()
        {
            // At speed 100, blue hits red 1 first, and the passive then heals red 1 by 300.
            var turn = Turn(Fight(100, 10001, 90011), 11);

            Assert.Contains(turn, c => c is ComModifyHealth h && h.from == 1 && h.to == 1 && h.num == 300);
        }

        [Fact]
        public void BeatBackPassiveStrikesTheAttackerBack()
        {
            var info = Info(new List<BattleRole> { Role(1, "H004", 130, 10001, 90012) }, new List<BattleRole> { Role(11, "H004", 115, 10001), Role(12, "H004", 90, 10001) });

            // Red aims at 12, so a red attack on 11 during 11's turn can only come from the
            // strike-back passive.
            var turn = Turn(Play(info, "10001 12\n"), 11);

            Assert.Contains(turn, c => c is ComSkillAtk a && a.from == 1 && a.skillid == 10001 && a.target == 11);
            Assert.Contains(turn, c => c is ComModifyHealth h && h.from == 1 && h.to == 11);
        }

        [Fact]
        public void InsertSkillPassiveAddsAnEffectToTheMainSkill()
        {
            var turn = Turn(Fight(130, 10001, 90013), 1);

            Assert.Contains(turn, c => c is ComMondifyBuff b && b.to == 11 && b.buffId == 30001);
        }

        [Fact]
        public void ReplaceSkillPassiveSwapsTheNormalAttack()
        {
            var start = Fight(130, 10001, 90014).OfType<ComStartAction>().First(a => a.from == 1);

            Assert.Equal(10023, start.skillInfo[0].skillId);
        }

        [Fact]
        public void DetonateBuffPassiveSetsOffThePoison()
        {
            // This is red's second turn, so poison applied in the first turn is already on 11.
            var turn = Turn(Fight(130, 10001, 10009, 90015), 1, 1);

            // Damage arrives as a negative num; a tolerance of 1 absorbs float rounding.
            Assert.Contains(turn, c => c is ComModifyHealth h && h.to == 11 && System.Math.Abs(h.num + 877.19f) < 1);
            Assert.Contains(turn, c => c is ComMondifyBuff b && b.buffId == 30001 && b.operate == 0);
        }

        [Fact]
        public void RepeatSkillPassiveEmitsTheSkillAgain()
        {
            var turn = Turn(Fight(130, 10001, 90016), 1);

            // The passive repeats the same attack within one turn, so 10001 appears twice.
            Assert.Equal(2, turn.OfType<ComSkillAtk>().Count(a => a.from == 1 && a.skillid == 10001));
        }

        [Fact]
        public void BuffDamagePassiveHitsByTheLayersAdded()
        {
            var turn = Turn(Fight(130, 10001, 10009, 90017), 1);

            Assert.Contains(turn, c => c is ComModifyHealth h && h.to == 11 && System.Math.Abs(h.num + 432.88f) < 1);
        }

        [Fact]
        public void AnEquipmentSkillMissingFromTheTablesIsSkipped()
        {
            var info = Info(new List<BattleRole> { Role(1, "H004", 130, 10001, 10002) }, new List<BattleRole> { Role(11, "H004", 100, 10001) });
            // Skill 99999 is not in the tables, and the battle must still run to ComEndFight.
            info.redflist[0].team[0].equipSkill.Add(new BattleSkill { skillID = 99999, skillLv = 1 });

            Assert.IsType<ComEndFight>(Play(info).Last());
        }

        [Theory]
        [InlineData(1, true)]
        [InlineData(3, false)]
        public void SuitEquipmentAndCaptainSkillsApplyBeforeTheBattle(int playType, bool captain)
        {
            var info = Info(new List<BattleRole> { Role(1, "H004", 130, 10001), Role(2, "H004", 90, 10001) }, new List<BattleRole> { Role(11, "H004", 100, 10001), Role(12, "H004", 95, 10001) });
            info.ptype = playType;
            // Red's lead is role 1 and blue's is role 2, and both hold captain skill 90002.
            info.redflist[0].leadpos = 1;
            info.buleflist[0].leadpos = 2;
            info.buleflist[0].team[1].captainSkill = 90002;
            info.redflist[0].team[0].mainSuitSkill = 90001;
            info.redflist[0].team[0].equipSkill.Add(new BattleSkill { skillID = 90004, skillLv = 1 });
            info.redflist[0].team[0].captainSkill = 90002;

            var cmds = Play(info);

            var before = cmds.TakeWhile(c => !(c is ComStartFight)).ToList();
            Assert.Contains(before, c => c is ComMondifyBuff b && b.to == 1 && b.buffId == 30002);
            Assert.Contains(before, c => c is ComMondifyBuff b && b.to == 1 && b.buffId == 30019);
            // Captain buff 30014 reaches all four roles in play type 1, and no role in play type
            // 3.
            Assert.Equal(captain ? new[] { 1, 2, 11, 12 } : new int[0], before.OfType<ComMondifyBuff>().Where(b => b.buffId == 30014).Select(b => b.to).OrderBy(to => to));
        }
    }
}
