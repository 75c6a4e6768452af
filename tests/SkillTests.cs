/*
 * Checks the numbers that skills produce, either by playing short battles and reading their
 * ComModifyHealth, ComModifyOperate and ComStartAction entries, or by calling FightDps directly on
 * a started battle. Tank, FirstSkill, Damage and Support set up roles and cut the command list
 * down to one skill's effects. The Near comparer lets float arrays match within one unit.
 */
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
        /// <summary>
        /// Gives the role 100000 health, so it survives every hit of a multi-hit skill.
        /// </summary>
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
            // The skill must be found and must be followed later by another attack or stop;
            // otherwise the range is invalid.
            int start = cmds.FindIndex(c => c is ComSkillAtk atk && atk.skillid == skillId);
            int end = cmds.FindIndex(start + 1, c => c is ComSkillAtk || c is ComStopAction);
            return cmds.GetRange(start + 1, end - start - 1);
        }

        private static float[] Damage(List<object> cmds, int to)
        {
            // Damage shows up as negative num values, so they are negated to give positive
            // amounts.
            return cmds.OfType<ComModifyHealth>().Where(h => h.to == to).Select(h => -h.num).ToArray();
        }

        [Fact]
        public void EachDamageFormulaDealsItsDamage()
        {
            var combo = FirstSkill(Play(Info(new List<BattleRole> { Role(1, "H004", 130, 10001, 10004) }, new List<BattleRole> { Tank(11, 10001) })), 10004);
            var smash = FirstSkill(Play(Info(new List<BattleRole> { Role(1, "H004", 130, 10001, 10005) }, new List<BattleRole> { Tank(11, 10001) })), 10005);

            // 伤害，百分比追击(目标方无人阵亡，无修正)，双属性追击，伤害转嫁，额外追击
            Assert.Equal(new[] { 1154.34f, 175.44f, 114.04f, 506.29f, 499.74f }, Damage(combo, 11), new Near());
            // 伤害(+20%修正)，附加重击(无视防御，之后自身攻击+20%)，真实伤害(当前生命10%)，限伤追击，限伤重击
            Assert.Equal(new[] { 1385.21f, 831.58f, 8577.47f, 240f, 1200f }, Damage(smash, 11), new Near());

            // 百分比追击按目标方阵亡人数修正：每阵亡一人 +5%
            var (_, fight, _) = Start(Info(new List<BattleRole> { Role(1, "H004", 130, 10001) }, new List<BattleRole> { Tank(11, 10001), Role(12, "H004", 90, 10001) }));
            // Effect 20003 is worked out against rid 11 before and after rid 12 is killed. One
            // death must raise the damage to 1.05 times.
            var chase = Find(fight, 1).GetAfterAtk(20003);
            float alive = FightDps.GetFightDamage(chase, Find(fight, 11)).finalDmg;
            Find(fight, 12).ReceiveDamage(Find(fight, 1), 50000);
            Assert.Equal(alive * 1.05f, FightDps.GetFightDamage(chase, Find(fight, 11)).finalDmg, 1);
        }

        [Fact]
        public void CritLostHoldAndUnderstandChangeTheDamage()
        {
            var info = Info(new List<BattleRole> { Role(1, "H004", 130, 10001), Role(2, "H004", 120, 10001), Role(3, "H004", 110, 10001), Role(4, "H001", 105, 10001) },
                new List<BattleRole> { Tank(11, 10001), Tank(12, 10001) });
            // Each red role gets one stat: crit, losthold, or understand at 850 and 700, against
            // two tanks. Rid 12 is set to hero H002.
            info.redflist[0].team[0].property["cri"] = 1000;
            info.redflist[0].team[1].property["losthold"] = 850;
            info.redflist[0].team[2].property["understand"] = 850;
            info.redflist[0].team[3].property["understand"] = 700;
            info.buleflist[0].team[1].heroID = "H002";

            var cmds = Play(info, "10001 11\n10001 11\n10001 11\n10001 12\n");

            var hits = cmds.OfType<ComModifyHealth>().Where(h => h.from < 10).Take(4).ToList();
            // The ratios to 1442.92 are 1.5 for crit, 0.7 for losthold and 1.3 for understand. The
            // fourth attacker, with only 700 understand, still gets the 1.3 against rid 12.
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
            // After one call to GetFightDamage, attack 20001 with 30035 attached must have healed
            // the attacker by a fifth of dps.dmg.
            attacker.Data.BuffStore.Attach(attacker.GetAfterAtk(20001), 30035, 1000, 1, -1);

            var dps = FightDps.GetFightDamage(attacker.GetAfterAtk(20001), Find(fight, 11));

            Assert.Equal(10000 + dps.dmg * 0.2f, attacker.CurrentHealth.Hp.Value, 1);
        }

        /// <summary>
        /// Red rid 1 has the support skill and ally rid 2 has the given health. Blue's tank is
        /// raised to speed 130 so it acts first. The revive cases pass 1000 so that rid 2 can fall
        /// before the support skill, which the ComRebirth checks then expect.
        /// </summary>
        private static List<object> Support(int skill, int allyHp, string input = "10001 2\n\n")
        {
            var ally = Role(2, "H004", 90, 10001);
            ally.currhp = ally.property["hp"] = allyHp;
            var info = Info(new List<BattleRole> { Role(1, "H004", 110, 10001, skill), ally }, new List<BattleRole> { Tank(11, 10001) });
            info.buleflist[0].team[0].property["speed"] = 130;
            return Play(info, input);
        }

        [Fact]
        public void HealingSkillsHealTheHurtAndReviveTheDead()
        {
            var heal = FirstSkill(Support(10003, 20000), 10003);
            var special = FirstSkill(Support(10007, 20000), 10007);
            var average = FirstSkill(Support(10008, 20000), 10008);
            var reviveCmds = Support(10007, 1000);
            var revive = FirstSkill(reviveCmds, 10007);

            // 治疗：攻击80%，+10%修正
            Assert.Equal(880f, heal.OfType<ComModifyHealth>().Single(h => h.to == 2).num, 1);
            // 特殊治疗：目标攻击100%，按已损失生命修正
            Assert.Equal(1035f, special.OfType<ComModifyHealth>().Single(h => h.to == 2).num, 1);
            // 平均：两人同为总生命的比例
            Assert.Equal(new[] { 19278, 19278 }, average.OfType<ComModifyHealth>().Select(h => h.nhp));
            // 复活：最大生命50%，并立即行动
            Assert.Contains(revive, c => c is ComRebirth r && r.to == 2);
            // The revived role comes back at half its 1000 maximum, which is 500.
            Assert.Equal(500, revive.OfType<ComModifyHealth>().Single(h => h.to == 2).nhp);
            int at = reviveCmds.FindIndex(c => c is ComSkillAtk atk && atk.skillid == 10007);
            // The first turn after the revive belongs to rid 2, so the revived role acts next.
            Assert.Equal(2, reviveCmds.Skip(at).OfType<ComStartAction>().First().from);
        }

        [Fact]
        public void RebirthSkillRevivesADeadAlly()
        {
            var revive = FirstSkill(Support(10021, 1000), 10021);

            Assert.Contains(revive, c => c is ComRebirth r && r.to == 2);
            Assert.Equal(500, revive.OfType<ComModifyHealth>().Single(h => h.to == 2).nhp);
        }

        [Fact]
        public void NoCureStopsHealing()
        {
            var (transfer, fight, scene) = Start(Info(new List<BattleRole> { Role(1, "H004", 130, 10001), Role(2, "H004", 90, 10001) }, new List<BattleRole> { Tank(11, 10001) }));
            var healer = Find(fight, 1);
            // 30008 on rid 2 brings a cure of 300 down to 0 for that role only.
            Find(fight, 2).Data.BuffStore.Attach(healer.GetAfterAtk(20201), 30008, 1000, 1, 2);

            Assert.Equal(300f, FightDps.GetFightCure(healer.GetAfterAtk(20902), healer).finalTre, 1);
            Assert.Equal(0f, FightDps.GetFightCure(healer.GetAfterAtk(20902), Find(fight, 2)).finalTre);
        }

        [Fact]
        public void ASkillsHealBonusAppliesToThatSkill()
        {
            var (transfer, fight, scene) = Start(Info(new List<BattleRole> { Role(1, "H004", 130, 10001, 10003) }, new List<BattleRole> { Tank(11, 10001) }));
            var healer = Find(fight, 1);
            healer.Data.Skill2TreAdd.AddBuff(100);
            var heal = healer.GetAfterAtk(20101);
            // Setting SourceSkillId to 10003 ties the effect to that skill. This adds a second 1.1
            // factor: 800 × 1.1 × 1.1 = 968.
            heal.SourceSkillId = 10003;

            Assert.Equal(800 * 1.1f * 1.1f, FightDps.GetFightCure(heal, healer).finalTre, 1);
        }

        [Fact]
        public void ActionValueSkillsMoveOperateAndGiveTheNextTurn()
        {
            var info = Info(new List<BattleRole> { Role(1, "H004", 130, 10001, 10018), Role(2, "H004", 100, 10001) },
                new List<BattleRole> { Role(11, "H004", 120, 10001), Role(12, "H004", 110, 10001) });

            var cmds = Play(info, "10018 11\n");

            var skill = FirstSkill(cmds, 10018);
            var operates = skill.OfType<ComModifyOperate>().Take(7).Select(o => (o.to, (int)o.nv)).ToList();
            // 队友+50，吸取目标30，吸取敌方全体各30并平分给我方
            Assert.Equal(new[] { (2, 126), (11, 62), (1, 130), (11, 32), (12, 54), (1, 160), (2, 156) }, operates);
            int at = cmds.FindIndex(c => c is ComSkillAtk atk && atk.skillid == 10018);
            Assert.Equal(2, cmds.Skip(at).OfType<ComStartAction>().First().from);
        }

        [Fact]
        public void BuffAddActValueGrowsWithTheOwnersLayers()
        {
            var cmds = Play(Info(new List<BattleRole> { Role(1, "H004", 130, 10001, 10012), Role(2, "H004", 100, 10001) }, new List<BattleRole> { Tank(11, 10001) }));

            var skill = FirstSkill(cmds, 10012);
            Assert.Contains(skill, c => c is ComMondifyBuff b && b.to == 1 && b.buffId == 30002);
            // Rid 2's Operate ends 30 above 76.92.
            Assert.Equal(76.92f + 30, skill.OfType<ComModifyOperate>().Single(o => o.to == 2).nv, 1);
        }

        [Fact]
        public void RobPropertyTakesFromTheTargetAndGivesToTheOwner()
        {
            var (transfer, fight, scene) = Start(Info(new List<BattleRole> { Role(1, "H004", 130, 10001, 10019) }, new List<BattleRole> { Tank(11, 10001) }));

            Find(fight, 1).EmitSkill(10019, 11);

            // 100 attack moves from the target to the user, giving 900 and 1100.
            Assert.Equal(1100f, Find(fight, 1).Data.Atk.Value);
            Assert.Equal(900f, Find(fight, 11).Data.Atk.Value);
        }

        [Fact]
        public void TheUltimateWaitsItsCooldown()
        {
            var cmds = Play(Info(new List<BattleRole> { Role(1, "H004", 130, 10001, 10002) }, new List<BattleRole> { Tank(11, 10001) }));

            var used = cmds.OfType<ComSkillAtk>().Where(a => a.from == 1).Take(5).Select(a => a.skillid);
            // The second skill is used on the first turn, then its cooldown reads 3, 2 and 1, and
            // it is used again when the cooldown reaches 0.
            Assert.Equal(new[] { 10002, 10001, 10001, 10001, 10002 }, used);
            var cds = cmds.OfType<ComStartAction>().Where(a => a.from == 1).Take(5).Select(a => a.skillInfo[1].cd);
            Assert.Equal(new[] { 0, 3, 2, 1, 0 }, cds);
        }

        [Fact]
        public void CooldownSkillsLengthenTheTargetsCooldowns()
        {
            var info = Info(new List<BattleRole> { Role(1, "H004", 120, 10001, 10020) }, new List<BattleRole> { Tank(11, 10001, 10002) });
            info.buleflist[0].team[0].property["speed"] = 130;

            var cmds = Play(info);

            // Blue's tank acts first. At its second turn the second skill shows a cooldown of 5
            // against a maximum of 4.
            var second = cmds.OfType<ComStartAction>().Where(a => a.from == 11).ElementAt(1).skillInfo[1];
            Assert.Equal((5, 4), (second.cd, second.maxCd));
        }

        [Fact]
        public void RandomSkillEmitsOneOfItsSkills()
        {
            var cmds = Play(Info(new List<BattleRole> { Role(1, "H004", 130, 10001, 10022) }, new List<BattleRole> { Tank(11, 10001), Tank(12, 10001) }), "10022 11\n");

            var atk = cmds.OfType<ComSkillAtk>().First(a => a.skillid == 10022);
            var hits = Damage(FirstSkill(cmds, 10022), 11).Concat(Damage(FirstSkill(cmds, 10022), 12)).ToArray();
            // The attack's param shows which branch ran: 1 means one full hit on rid 11, and
            // anything else means a smaller hit on each tank.
            Assert.Equal(atk.param == 1 ? new[] { 1442.92f } : new[] { 978.33f, 978.33f }, hits, new Near());
        }

        /// <summary>
        /// Floats are equal when they differ by less than 1. The hash is always 0, so only Equals
        /// decides.
        /// </summary>
        private class Near : IEqualityComparer<float>
        {
            public bool Equals(float x, float y) => System.Math.Abs(x - y) < 1f;

            public int GetHashCode(float obj) => 0;
        }
    }
}
