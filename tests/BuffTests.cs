/*
 * Tests buffs on a live battle by calling role, store and effect methods directly rather than
 * playing turns. The constructor starts red rids 1 and 2 against blue rids 11 and 12, all H004
 * roles with skill 10001. xUnit makes a new instance for each test, so every test starts from
 * fresh roles. Give, Hit and Read wrap the attach, attack and stat-reading calls. Tests that
 * change shared config in FightBase.GC undo the change in a finally block, so the change cannot
 * leak into other tests. Many expected values are multiples of 1442.92, one plain hit between
 * these roles.
 */
using System.Collections.Generic;
using System.Linq;
using cfg.Game;
using GameProto;
using HotUpdateScripts;
using Xunit;
using static HotUpdateScripts.Tests.TestBattle;

namespace HotUpdateScripts.Tests
{
    public class BuffTests
    {
        private readonly FightBase fight;
        private readonly FightRole red;
        private readonly FightRole ally;
        private readonly FightRole blue;
        private readonly FightRole blue2;

        public BuffTests()
        {
            (_, fight, _) = Start(Info(new List<BattleRole> { Role(1, "H004", 130, 10001), Role(2, "H004", 90, 10001) },
                new List<BattleRole> { Role(11, "H004", 100, 10001), Role(12, "H004", 80, 10001) }));
            (red, ally, blue, blue2) = (Find(fight, 1), Find(fight, 2), Find(fight, 11), Find(fight, 12));
        }

        /// <summary>
        /// Attaches buffId to the target, with the giver's after-attack effect 20201 as the source.
        /// It returns the tips result and the layer count after attaching. The fourth argument is
        /// 1000 here; passing 0 instead gets a Resist result, as the refusal test shows.
        /// </summary>
        private (EffectTipsType tips, int layers) Give(FightRole from, FightRole to, int buffId, int layers = 1, int rounds = 2)
        {
            return to.Data.BuffStore.Attach(from.GetAfterAtk(20201), buffId, 1000, layers, rounds);
        }

        /// <summary>
        /// Returns null when the role has no buff with this id, whether the list is missing or
        /// empty. Tests use that null to mean the buff is absent.
        /// </summary>
        private static FightBuff BuffOf(FightRole role, int buffId)
        {
            return role.Data.BuffStore.GetBuffList(buffId)?.FirstOrDefault();
        }

        private void Hit(FightRole from, FightRole to, int skillId = 10001)
        {
            // Sets the attacking side's last selected target first, so the skill resolves against
            // the role being hit.
            fight.SetLastSelectTarget(from.Data.Side, to.Data.Rid);
            from.EmitSkill(skillId, to.Data.Rid);
        }

        private static float Read(FightRole role, string property)
        {
            switch (property)
            {
                case "Atk": return role.Data.Atk.Value;
                case "MaxHp": return role.CurrentHealth.MaxValue;
                case "Speed": return role.Data.Speed.Value;
                case "ExtraDmg": return role.Data.ExtraDmg.Value;
                case "CauseDam": return role.Data.CauseDam.Value;
                case "SuckBlood": return role.Data.SuckBlood.Value;
                // The default branch reads Critical, so any name other than the six listed reads
                // the crit stat.
                default: return role.Data.Critical.Value;
            }
        }

        [Theory]
        [InlineData(30002, "Atk", 1000, 1200)]
        [InlineData(30012, "MaxHp", 20000, 24000)]
        [InlineData(30014, "Speed", 130, 160)]
        [InlineData(30019, "Atk", 1000, 1100)]
        [InlineData(30021, "Atk", 1000, 3000)]
        [InlineData(30022, "ExtraDmg", 0, 100)]
        [InlineData(30034, "CauseDam", 0, 0.01f)]
        [InlineData(30035, "SuckBlood", 0, 200)]
        public void PropertyBuffsChangeTheirAttributeAndGiveItBack(int buffId, string property, float before, float during)
        {
            // Each row checks the value before, during and after the buff, and the after value
            // must equal the before value. For example, 30021 adds a tenth of current health to
            // attack: 1000 + 20000 × 0.1 = 3000. The precision argument of 2 compares to two
            // decimal places.
            Assert.Equal(before, Read(red, property), 2);

            Give(red, red, buffId);
            Assert.Equal(during, Read(red, property), 2);

            // Ending the buff by hand must give the stat back and also remove the buff from the
            // store.
            BuffOf(red, buffId).End();
            Assert.Equal(before, Read(red, property), 2);
            Assert.Null(BuffOf(red, buffId));
        }

        [Fact]
        public void BuffsThatFollowHealthOrPropertiesUpdate()
        {
            Give(red, red, 30021);
            Give(red, red, 30022);
            Give(red, red, 30034);
            Give(red, ally, 30020);

            // The hit lowers red's health after the health-based buffs are on, and 30002 comes
            // after that. So the expected attack must follow current health and also stack the 20%
            // on top.
            Hit(blue, red);
            Give(red, red, 30002);
            ally.GetAfterAtk(20801).Emit();

            float hp = red.CurrentHealth.Hp.Value;
            // Worked example: at hp 18557 the attack is (1000 + 1855.7) × 1.2 ≈ 3427. ExtraDmg is
            // then a tenth of that attack, and the integer division makes CauseDam rise in steps
            // of 2000 health.
            Assert.Equal((1000 + hp * 0.1f) * 1.2f, red.Data.Atk.Value, 0);
            Assert.Equal(red.Data.Atk.Value * 0.1f, red.Data.ExtraDmg.Value, 0);
            Assert.Equal((int)hp / 2000 * 0.01f, red.Data.CauseDam.Value, 2);
            Assert.Equal(0.2f, ally.Data.Critical.Value, 2);
        }

        [Fact]
        public void AttachStacksUpToTheMaxAndRefreshesTheRounds()
        {
            // The first attach gives 1 layer. Adding 4 more would make 5, but the count stops at
            // 3, and the rounds are reset to the newer value of 5.
            Assert.Equal((EffectTipsType.Success, 1), Give(red, blue, 30001, 1, 2));
            Assert.Equal((EffectTipsType.Success, 3), Give(red, blue, 30001, 4, 5));

            // Stacking keeps one buff instance rather than adding a second.
            var poison = Assert.Single(blue.Data.BuffStore.GetBuffList(30001));
            Assert.Equal(5, poison.Round);
        }

        [Fact]
        public void AttachRefusesImmuneAndExcludedTargetsAndLosingDraws()
        {
            // Each setup buff pairs, in order, with the refusal checked below it.
            Give(blue, blue, 30006);
            Give(blue, blue2, 30005);
            Give(red, ally, 30007);
            Give(red, red, 30003);

            Assert.Equal(EffectTipsType.ImmunityDebuff, Give(red, blue, 30001).tips);
            Assert.Equal(EffectTipsType.Repeat, Give(red, blue2, 30003).tips);
            Assert.Equal(EffectTipsType.ImmunityBuff, Give(red, ally, 30002).tips);
            Assert.Equal(EffectTipsType.Resist, Give(blue, red, 30015).tips);
            // The same call as Give, but with 0 in place of 1000, fails the draw and gives Resist.
            Assert.Equal(EffectTipsType.Resist, red.Data.BuffStore.Attach(red.GetAfterAtk(20201), 30002, 0, 1, 2).Item1);
            // The trailing true argument lets 30001 land even though blue's 30006 refused it
            // above.
            Assert.Equal(EffectTipsType.Success, blue.Data.BuffStore.Attach(red.GetAfterAtk(20201), 30001, 1000, 1, 2, 0, true).Item1);

            // This config object is shared through FightBase.GC, so the flag is reset in finally
            // to keep it from reaching other tests.
            var poison = FightBase.GC.SkillBuff.Get(30001);
            red.Data.EffectHit.SetBase(1000);
            poison.AddEffect = true;
            try
            {
                Assert.Equal(EffectTipsType.Success, Give(red, blue2, 30001).tips);
            }
            finally
            {
                poison.AddEffect = false;
            }
        }

        [Fact]
        public void ABuffEndsWhenItsRoundsRunOut()
        {
            // One buff gets 1 round and the other gets -1. After one StopAction the first has run
            // out, and the -1 buff is still there.
            Give(red, red, 30002, 1, 1);
            Give(red, red, 30014, 1, -1);

            red.StopAction();

            Assert.Null(BuffOf(red, 30002));
            // Expiry also takes back the attack bonus, so red is back at its base of 1000.
            Assert.Equal(1000f, red.Data.Atk.Value);
            Assert.NotNull(BuffOf(red, 30014));
        }

        /// <summary>
        /// Rows compare against the plain 1442.92. With a forced crit, 30028 gives 2597.26 (1.8
        /// times) and 30033 gives 2885.84 (double). Buff 30036 on the target gives 2164.38, which
        /// is 1.5 times. Buff 30010 on the target gives 0, and 30023 gives exactly 1000.
        /// </summary>
        [Theory]
        [InlineData(0, 0, false, 1442.92f)]
        [InlineData(30017, 0, false, 1897.9f)]
        [InlineData(30027, 0, false, 1587.21f)]
        [InlineData(30028, 0, false, 1442.92f)]
        [InlineData(30028, 0, true, 2597.26f)]
        [InlineData(30029, 0, false, 1731.5f)]
        [InlineData(30033, 0, true, 2885.84f)]
        [InlineData(0, 30032, false, 1010.04f)]
        [InlineData(0, 30023, false, 1000f)]
        [InlineData(0, 30010, false, 0f)]
        [InlineData(0, 30036, false, 2164.38f)]
        public void DamageBuffsChangeTheDamage(int attackerBuff, int targetBuff, bool crit, float expected)
        {
            Give(red, blue, 30001);
            if (attackerBuff != 0) Give(red, red, attackerBuff);
            if (targetBuff != 0) Give(red, blue, targetBuff);
            // A crit base of 1000 is what the crit rows use to make the hit crit.
            if (crit) red.Data.Critical.SetBase(1000);

            // GetFightDamage only works out the damage. Nothing is applied here; the assertion
            // reads finalDmg.
            var dps = FightDps.GetFightDamage(red.GetAfterAtk(20001), blue);

            Assert.Equal(expected, dps.finalDmg, 0);
        }

        [Fact]
        public void ShieldAbsorbsDamageThenBreaks()
        {
            var lost = 0;
            fight.Eventer.Register(FightEventType.LostShield, (checker, skill) => lost++);
            // With attack at 4000, skill 10010 aimed at rid 2 puts a 2000 shield on the ally.
            red.Data.Atk.SetBase(4000);
            red.AddSkill(10010);
            red.EmitSkill(10010, 2);
            var shield = (FightShieldBuff)BuffOf(ally, 30009);
            Assert.Equal(2000f, shield.ShieldValue.Value);

            Hit(blue, ally);
            Assert.Equal(20000, ally.CurrentHealth.Value);
            // The first hit of 1442.92 is fully absorbed, so health stays at 20000 and the shield
            // drops to 557.08.
            Assert.Equal(2000f - 1442.92f, shield.ShieldValue.Value, 1);

            Hit(blue, ally);
            // The second hit uses up the last 557.08, and the remaining 885.84 reaches health. The
            // shield buff is then removed, and LostShield fires exactly once.
            Assert.Equal(20000 - (1442.92f - 557.08f), ally.CurrentHealth.Hp.Value, 0);
            Assert.Null(BuffOf(ally, 30009));
            Assert.Equal(1, lost);
        }

        [Fact]
        public void HealthStaysWithinAFallingMaximum()
        {
            // Current health must end no higher than the maximum after the multiplier is taken
            // away. Both must read 20000 even though a large hit landed while the maximum was
            // raised.
            FightProperty.TrySetValue(red, (int)AttributeType.CurrMaxHpPro, 1.5f, true);
            red.ReceiveDamage(blue, 25000);

            FightProperty.TrySetValue(red, (int)AttributeType.CurrMaxHpPro, 1.5f, false);

            Assert.Equal((20000, 20000), (red.CurrentHealth.MaxValue, red.CurrentHealth.Value));
        }

        [Fact]
        public void FeisiKeepsTheHolderAtOneHealth()
        {
            Give(blue, red, 30011);

            // A 50000 hit on a 20000 role would kill it, but with 30011 the holder is left alive
            // at 1 health.
            red.ReceiveDamage(blue, 50000);

            Assert.Equal(1, red.CurrentHealth.Value);
            Assert.True(red.Data.ALive);
        }

        [Fact]
        public void SilenceLeavesOnlyTheNormalAttack()
        {
            // A separate battle is used so that rid 1 also knows 10002, which is the default pick
            // before silence.
            var (_, f, _) = Start(Info(new List<BattleRole> { Role(1, "H004", 130, 10001, 10002) }, new List<BattleRole> { Role(11, "H004", 100, 10001) }));
            var role = Find(f, 1);
            Assert.Equal(10002, role.GetNextSkillId());

            role.Data.BuffStore.Attach(Find(f, 11).GetAfterAtk(20201), 30004, 1000, 1, 1);

            Assert.Equal(10001, role.GetNextSkillId());
        }

        [Fact]
        public void SleepEndsWhenTheHolderIsHit()
        {
            Give(red, blue, 30013);
            Give(red, blue2, 30013);

            // Sleep is removed only from the role that was hit; blue2 keeps its copy.
            Hit(red, blue);

            Assert.Null(BuffOf(blue, 30013));
            Assert.NotNull(BuffOf(blue2, 30013));
        }

        [Fact]
        public void ChainPassesDamageToTheOtherChained()
        {
            Give(red, blue, 30024);
            Give(red, blue2, 30024);

            Hit(red, blue);

            // The role that was hit takes the full 1442.92. The other chained role takes half of
            // it, 721.46, rescaled by the factors in the expected value.
            Assert.Equal(20000 - 1442.92f, blue.CurrentHealth.Hp.Value, 0);
            Assert.Equal(20000 - 721.46f * 3.16f * 1000 / 2190, blue2.CurrentHealth.Hp.Value, 0);
        }

        [Fact]
        public void HorusEyeReturnsPartOfTheDamageDealtWhenItEnds()
        {
            Give(red, blue, 30025);
            // Blue2 hits red for 1442.92 while blue holds 30025. When the buff ends, blue loses
            // half of that hit.
            Hit(blue2, red);

            BuffOf(blue, 30025).End();

            Assert.Equal(20000 - 1442.92f * 0.5f, blue.CurrentHealth.Hp.Value, 0);
        }

        [Fact]
        public void NightingaleKissHurtsTheEnemyThatHitsTheHolder()
        {
            Give(blue2, blue, 30031);
            // A hit on the giver of the buff does not trigger it; only a hit on the holder does.
            Hit(red, blue2);
            Assert.Equal(20000, red.CurrentHealth.Value);

            Hit(red, blue);

            Assert.Equal(20000 - 1442.92f, blue.CurrentHealth.Hp.Value, 0);
            // The attacker takes back 30% of its own hit, rescaled by 1000/1140 in the expected
            // value.
            Assert.Equal(20000 - 1442.92f * 0.3f * 1000 / 1140, red.CurrentHealth.Hp.Value, 0);
        }

        [Fact]
        public void ModifyDurationLengthensTheDebuffsTheHolderGives()
        {
            Give(red, red, 30018);

            // With 30018 on the giver, the debuff that 20201 applies to blue is expected to last 3
            // rounds.
            red.GetAfterAtk(20201).Emit(blue);

            Assert.Equal(3, BuffOf(blue, 30001).Round);

            var conf = FightBase.GC.SkillBuff.Get(30018);
            var argu = conf.EffectArgu;
            // This only checks that attaching with a changed argument list does not throw. The
            // original list is put back in finally because the config is shared.
            conf.EffectArgu = new List<int> { 2 };
            try
            {
                Give(red, ally, 30018);
            }
            finally
            {
                conf.EffectArgu = argu;
            }
        }

        [Fact]
        public void HuntRevivesTheHolderAndLifeDeathBookRestoresHealth()
        {
            Give(red, ally, 30030, 1, -1);
            Give(red, red, 30026, 1, -1);
            // Red drops to 15000, and the 50000 hit kills the ally that holds 30030.
            red.ReceiveDamage(blue, 5000);
            ally.ReceiveDamage(blue, 50000);

            // A round-end event brings the ally back at 6000. The buff on red then refills red to
            // full at its round start.
            fight.Eventer.OnRoundEnd.Emit(red);
            Assert.True(ally.Data.ALive);
            Assert.Equal(6000, ally.CurrentHealth.Value);

            BuffOf(red, 30026).OnRoundStart();
            Assert.Equal(20000, red.CurrentHealth.Value);
        }

        [Fact]
        public void AStunnedRoleLosesItsTurnsUntilTheStunEnds()
        {
            var info = Info(new List<BattleRole> { Role(1, "H004", 130, 10001, 10016) }, new List<BattleRole> { Role(11, "H004", 100, 10001), Role(12, "H004", 90, 10001) });
            // The input script uses the stun skill once and then plays normal attacks for up to
            // ten more waits.
            var cmds = Play(info, "10016 11\n" + string.Concat(Enumerable.Repeat("10001 11\n", 10)));

            // The commands between the stun attack and the next stop must include a 721.46 hit on
            // rid 11.
            var stun = cmds.Skip(cmds.FindIndex(c => c is ComSkillAtk a && a.skillid == 10016)).TakeWhile(c => !(c is ComStopAction)).ToList();
            Assert.Contains(stun, c => c is ComModifyHealth h && h.to == 11 && System.Math.Abs(h.num + 721.46f) < 1);
            var turns = cmds.Select((c, i) => (c, i)).Where(x => x.c is ComStartAction a && a.from == 11).Select(x => x.i).Take(3).ToList();
            // For each of rid 11's first three turns, finds whichever comes first after the turn
            // starts: an effect tip or an input wait. The two stunned turns show stun tips, and
            // the third turn waits for input.
            var after = turns.Select(i => cmds.Skip(i + 1).First(c => c is ComEffectTips || c is ComWaitInputSkill)).ToList();
            Assert.Equal(EffectTipsType.EffectTipsStun, Assert.IsType<ComEffectTips>(after[0]).type);
            Assert.Equal(EffectTipsType.EffectTipsStun, Assert.IsType<ComEffectTips>(after[1]).type);
            Assert.IsType<ComWaitInputSkill>(after[2]);
        }

        [Fact]
        public void PoisonHurtsAndRecoveryHealsAtTheHoldersRoundStart()
        {
            // Poison with 2 layers goes on blue, and recovery goes on red after red is dropped to
            // 15000.
            Give(red, blue, 30001, 2);
            Give(red, red, 30016);
            red.ReceiveDamage(blue, 5000);

            blue.StartAction();
            red.StartAction();

            // At the start of each holder's action, blue loses 2000 rescaled by 1000/1140, and red
            // heals 2000, from 15000 to 17000.
            Assert.Equal(20000 - 2000 * 1000 / 1140f, blue.CurrentHealth.Hp.Value, 0);
            Assert.Equal(17000, red.CurrentHealth.Value);
        }

        [Fact]
        public void BuffSkillsAddMoveAndRemoveBuffs()
        {
            // Skill 10006 from the ally leaves it a shield worth half of one plain hit, 721.46.
            fight.SetLastSelectTarget(1, 11);
            ally.AddSkill(10006);
            ally.EmitSkill(10006, 11);
            Assert.Equal(1442.92f * 0.5f, ((FightShieldBuff)BuffOf(ally, 30009)).ShieldValue.Value, 0);

            red.GetAfterAtk(20202).Emit();
            red.GetAfterAtk(20203).Emit();
            // 20202 and then 20203 give red a shield of 1200 × 0.5 × 1.5 = 900.
            Assert.Equal(1200 * 0.5f * 1.5f, ((FightShieldBuff)BuffOf(red, 30009)).ShieldValue.Value);

            Give(blue, blue, 30014);
            // 20210 moves the buff from blue to red, so blue no longer has it.
            red.GetAfterAtk(20210).Emit();
            Assert.NotNull(BuffOf(red, 30014));
            Assert.Null(BuffOf(blue, 30014));

            Give(blue, blue, 30012);
            Give(blue, blue, 30019);
            // Argu = { 0, -1, 1 } is a collection initializer, so the three values are added to
            // the existing Argu list. Afterwards blue is left with exactly one buff whose config
            // Effect is 0.
            new FightStealBuffSkill(red, new SkillAfteratkData { Id = 20210, Type = SkillEffectType.BuffSteal, Argu = { 0, -1, 1 } }).Emit(blue);
            Assert.Single(blue.Data.BuffStore.GetBuffListByFilter(buff => buff.BuffConf.Effect == 0));

            var removedFrom = new List<int>();
            fight.Eventer.Register(FightEventType.BuffEndDel, (checker, skill) => removedFrom.Add(checker.Target.Data.Rid));
            Give(blue, red, 30008);
            red.GetAfterAtk(20208).Emit();
            Assert.Null(BuffOf(red, 30008));
            Assert.NotNull(BuffOf(blue, 30008));
            // Moving 30008 from red to blue fires BuffEndDel only for red, the role that lost it.
            Assert.Equal(new[] { 1 }, removedFrom);

            Give(blue, ally, 30004);
            red.GetAfterAtk(20209).Emit();
            Assert.Null(BuffOf(ally, 30004));
            // 20209 moves silence from the ally to blue and does not touch blue2.
            Assert.NotNull(BuffOf(blue, 30004));
            Assert.Null(BuffOf(blue2, 30004));

            Give(red, blue, 30003, 1, 1);
            red.GetAfterAtk(20205).Emit();
            // 20205 raises the 1-round buff to 2 rounds.
            Assert.Equal(2, BuffOf(blue, 30003).Round);

            Give(blue, ally, 30001);
            Give(blue, ally, 30007);
            red.GetAfterAtk(20207).Emit();
            // 20207 removes 30001 from the ally and leaves 30007 in place.
            Assert.Null(BuffOf(ally, 30001));
            Assert.NotNull(BuffOf(ally, 30007));
        }

        [Fact]
        public void AFailedEffectRunsTheFailFollowUp()
        {
            Give(blue, blue, 30005);
            float operate = blue.Data.Operate.Value;

            // Blue's 30005 makes the 30003 attach fail, and the fail follow-up then takes 30 from
            // blue's Operate.
            red.GetAfterAtk(20212).Emit(blue);

            Assert.Null(BuffOf(blue, 30003));
            Assert.Equal(operate - 30, blue.Data.Operate.Value, 1);
        }
    }
}
