/*
 * Tests FightTarget.GetAfterSkillTarget in a two-against-two battle that has been started and
 * paused at its first input wait. Each query builds a throwaway after-skill 29999 cast by red role
 * 1, with a From side code, an optional Where condition, an Order and a Limit, and compares the
 * role ids it returns. Before each query the tests change the battle state directly: damage, round
 * count, last selected target, buffs and properties.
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
    public class TargetTests
    {
        private readonly FightBase fight;
        private readonly FightRole red;

        public TargetTests()
        {
            // Red roles 1 and 2 face blue roles 11 and 12. All four use hero H004 and skill 10001
            // and differ only in speed.
            var info = Info(new List<BattleRole> { Role(1, "H004", 130, 10001), Role(2, "H004", 90, 10001) },
                new List<BattleRole> { Role(11, "H004", 100, 10001), Role(12, "H004", 80, 10001) });
            // Blue wave 0, slot 1, is role 12. Giving it monster id 7 lets EnemyMonsterID=7 single
            // it out.
            info.buleflist[0].team[1].monsterid = 7;
            (_, fight, _) = Start(info);
            red = Find(fight, 1);
        }

        /// <summary>
        /// Returns null when the effect is not emitted, meaning the skill stops; otherwise it
        /// returns the role ids in the order chosen. The source argument sets SourceSkillId for
        /// From codes that read a parent after-skill.
        /// </summary>
        private List<int> Targets(int from, string where = null, string order = "", int limit = 0, int source = 0)
        {
            var conf = new SkillAfteratkData { Id = 29999, Type = SkillEffectType.Damage, From = from, Order = order, Limit = limit };
            if (where != null) conf.Where.Add(where);
            var (emit, roles) = FightTarget.GetAfterSkillTarget(new FightAfterSkill(red, conf) { SourceSkillId = source });
            return emit ? roles.Select(r => r.Data.Rid).ToList() : null;
        }

        [Fact]
        public void FromPicksTheSideTheSkillNames()
        {
            // The 50000 damage is more than the 20000 hp every test role starts with. Afterwards
            // From 13 yields only role 2, while From 14 still yields both red roles.
            Find(fight, 2).ReceiveDamage(Find(fight, 11), 50000);
            // Marks 12 as the last selected target, which From 4 then puts ahead of 11.
            fight.SetLastSelectTarget(1, 12);

            Assert.Equal(new[] { 1 }, Targets(1));
            Assert.Equal(new[] { 11, 12 }, Targets(2));
            Assert.Equal(new[] { 1 }, Targets(3));
            Assert.Equal(new[] { 12, 11 }, Targets(4));
            // From 5 still emits the effect but selects nobody, so the list is empty rather than
            // null.
            Assert.Empty(Targets(5));
            Assert.Equal(new[] { 2 }, Targets(13));
            Assert.Equal(new[] { 1, 2 }, Targets(14));

            // After role 12 hits the caster, From 15 picks 12.
            red.ReceiveDamage(Find(fight, 12), 50000);
            Assert.Equal(new[] { 12 }, Targets(15));
        }

        [Fact]
        public void WhereFiltersTargetsOrStopsTheSkill()
        {
            // The 12000 damage puts role 12 below the 500 threshold, while 11 stays above it. That
            // is why the two Hppro conditions split them.
            Find(fight, 12).ReceiveDamage(red, 12000);
            // With round 5, RoundGreater=3 passes and keeps every target, while RoundLess=5 fails
            // and stops the skill.
            fight.TotalRound = 5;

            Assert.Equal(new[] { 12 }, Targets(2, "EnemyHpproless=500"));
            Assert.Equal(new[] { 11 }, Targets(2, "EnemyHpproGreater=500"));
            Assert.Null(Targets(2, "SelfHasBuff=30002"));
            Assert.Equal(new[] { 11, 12 }, Targets(2, "RoundGreater=3"));
            Assert.Null(Targets(2, "RoundLess=5"));
            Assert.Equal(new[] { 12 }, Targets(2, "EnemyMonsterID=7"));

            // From 9 takes its targets from the parent after-skill 20002 named by SourceSkillId.
            // The Where filter narrows the result, but the parent's own Targets list stays intact.
            var parent = red.GetAfterAtk(20002);
            parent.Targets = new List<FightRole> { Find(fight, 11), Find(fight, 12) };
            Assert.Equal(new[] { 12 }, Targets(9, "EnemyHpproless=500", source: 20002));
            Assert.Equal(new[] { 11, 12 }, parent.Targets.Select(r => r.Data.Rid));
        }

        [Fact]
        public void OrderSortsAndLimitCuts()
        {
            Find(fight, 11).ReceiveDamage(red, 1000);
            // Only role 12 carries buff 30002 and only role 11 is damaged, so each order code has
            // a difference to sort on.
            Find(fight, 12).Data.BuffStore.Attach(red.GetAfterAtk(20201), 30002, 1000, 1, 2);

            Assert.Equal(new[] { 12, 11 }, Targets(2, order: "PropertyUp=4"));
            Assert.Equal(new[] { 11, 12 }, Targets(2, order: "PropertyDown=13"));
            Assert.Equal(new[] { 12, 11 }, Targets(2, order: "HasBuffUp=0"));
            // Limit is applied after sorting, so only the first role of the PropertyDown order
            // remains.
            Assert.Equal(new[] { 11 }, Targets(2, order: "PropertyDown=13", limit: 1));

            var changed = new List<int>();
            // Records the ProType of every RoleProChange event. The two attribute writes below are
            // expected to surface as Critical and then EffectiveHit property changes.
            fight.Eventer.Register(FightEventType.RoleProChange, (checker, skill) => changed.Add(checker.ProType));
            FightProperty.TrySetValue(Find(fight, 12), (int)AttributeType.CriticalBuff, 100, true);
            FightProperty.TrySetValue(Find(fight, 12), (int)AttributeType.EffectiveHitBuff, 100, true);
            Assert.Equal(new[] { 12, 11 }, Targets(2, order: "PropertyUp=30"));
            Assert.Equal(new[] { 12, 11 }, Targets(2, order: "PropertyUp=32"));
            Assert.Equal(new[] { (int)PropertyType.Critical, (int)PropertyType.EffectiveHit }, changed);
        }
    }
}
