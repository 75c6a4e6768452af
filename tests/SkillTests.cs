using System.Collections.Generic;
using System.Linq;
using GameProto;
using HotUpdateScripts;
using Xunit;
using static HotUpdateScripts.Tests.TestBattle;

namespace HotUpdateScripts.Tests
{
    public class SkillTests
    {
        private static BattleRole Tank(int tid, params int[] skills)
        {
            var role = Role(tid, "H004", 100, skills);
            role.currhp = role.property["hp"] = 100000;
            return role;
        }

        /// <summary>
        /// 第一个技能之后的指令，直到该技能结束
        /// </summary>
        private static List<object> FirstSkill(List<object> cmds, int skillId)
        {
            int start = cmds.FindIndex(c => c is ComSkillAtk atk && atk.skillid == skillId);
            int end = cmds.FindIndex(start + 1, c => c is ComSkillAtk || c is ComStopAction);
            return cmds.GetRange(start + 1, end - start - 1);
        }

        private static float[] Damage(List<object> cmds, int to)
        {
            return cmds.OfType<ComModifyHealth>().Where(h => h.to == to).Select(h => -h.num).ToArray();
        }

        [Fact]
        public void EachDamageFormulaDealsItsDamage()
        {
            var combo = FirstSkill(Play(Info(new List<BattleRole> { Role(1, "H004", 130, 10001, 10004) }, new List<BattleRole> { Tank(11, 10001) })), 10004);
            var smash = FirstSkill(Play(Info(new List<BattleRole> { Role(1, "H004", 130, 10001, 10005) }, new List<BattleRole> { Tank(11, 10001) })), 10005);

            // 伤害，百分比追击(+存活人数修正)，双属性追击，伤害转嫁，额外追击
            Assert.Equal(new[] { 1154.34f, 184.21f, 114.04f, 506.29f, 499.74f }, Damage(combo, 11), new Near());
            // 伤害(+20%修正)，附加重击(无视防御，之后自身攻击+20%)，真实伤害(当前生命10%)，限伤追击，限伤重击
            Assert.Equal(new[] { 1385.21f, 831.58f, 8577.47f, 240f, 1200f }, Damage(smash, 11), new Near());
        }

        [Fact]
        public void CritLostHoldAndUnderstandChangeTheDamage()
        {
            var info = Info(new List<BattleRole> { Role(1, "H004", 130, 10001), Role(2, "H004", 120, 10001), Role(3, "H004", 110, 10001), Role(4, "H001", 105, 10001) },
                new List<BattleRole> { Tank(11, 10001), Tank(12, 10001) });
            info.redflist[0].team[0].property["cri"] = 1000;
            info.redflist[0].team[1].property["losthold"] = 850;
            info.redflist[0].team[2].property["understand"] = 850;
            info.redflist[0].team[3].property["understand"] = 700;
            info.buleflist[0].team[1].heroID = "H002";

            var cmds = Play(info, "10001 11\n10001 11\n10001 11\n10001 12\n");

            var hits = cmds.OfType<ComModifyHealth>().Where(h => h.from < 10).Take(4).ToList();
            Assert.Equal(new[] { 3, 1, 2, 2 }, hits.Select(h => h.modifyType));
            // 暴击 x1.5，失手 x0.7，会心 x1.3；阵营克制使会心必中
            Assert.Equal(new[] { 2164.38f, 1010.05f, 1875.8f, 1875.8f }, hits.Select(h => -h.num).ToArray(), new Near());
        }

        [Fact]
        public void SuckBloodHealsTheAttacker()
        {
            var (transfer, fight, scene) = Start(Info(new List<BattleRole> { Role(1, "H004", 130, 10001) }, new List<BattleRole> { Tank(11, 10001) }));
            var attacker = Find(fight, 1);
            attacker.CurrentHealth.Hp.Set(10000);
            attacker.Data.BuffStore.Attach(attacker.GetAfterAtk(20001), 30035, 1000, 1, -1);

            var dps = FightDps.GetFightDamage(attacker.GetAfterAtk(20001), Find(fight, 11));

            Assert.Equal(10000 + dps.dmg * 0.2f, attacker.CurrentHealth.Hp.Value, 1);
        }

        private class Near : IEqualityComparer<float>
        {
            public bool Equals(float x, float y) => System.Math.Abs(x - y) < 1f;

            public int GetHashCode(float obj) => 0;
        }
    }
}
