/*
 * Attaches one weighted-random buff to each target. SkillArgs[0] is the stack count and [1] the
 * base rounds, and from [2] onward come (buff id, weight) pairs. Each target rolls on its own, so
 * different targets can receive different buffs.
 */
using cfg.Game;

namespace HotUpdateScripts
{
    /// <summary>
    /// 加随机buff类
    /// </summary>
    class FightRandBuffSkill : FightAfterSkill
    {

        public FightRandBuffSkill(FightRole role, SkillAfteratkData skillConf) : base(role, skillConf) { }

        protected override void DoLogic()
        {
            FightDebug.Log($"RandBuff类技能执行逻辑...");
            int overlapNum = SkillArgs[0];
            int round = SkillArgs[1];
            int max = 0;
            // Sums the weights at indexes 3, 5, and so on. For example, pairs (101, 30) and (102,
            // 70) give a max of 100.
            for (int j = 3; j < SkillArgs.Count; j += 2)
            {
                max += SkillArgs[j];
            }
            Targets.ForEach(target =>
            {

                var randNum = OwnerRole.FightBase.Rand(1, max);
                int cur = 0;
                int id = 0;
                // Walks the pairs, adding each weight until the roll is at or under the running
                // total. With the example above, a roll of 30 picks 101 and a roll of 31 picks
                // 102.
                for (int i = 2; i < SkillArgs.Count;)
                {
                    id = SkillArgs[i++];
                    cur += SkillArgs[i++];
                    if (randNum <= cur)
                        break;

                }
                var buffConf = OwnerRole.FightBase.GetSkillConfig(id) as SkillBuffData;
                OwnerRole.FightBase.Eventer.OnPreAddBuff.Emit(OwnerRole, target, buffConf.Id, AfterSkillConf.Id, this);
                // The rounds are adjusted by FightArgu.GetBuffDuration for the chosen buff's
                // effect before attaching.
                var buffRound = FightArgu.GetBuffDuration(OwnerRole, buffConf.Effect, round);
                var attachResult = target.Data.BuffStore.Attach(this, id, 1000, overlapNum, buffRound);
                var success = attachResult.Item1 == EffectTipsType.Success;
                OwnerRole.FightBase.Eventer.OnAddBuffEnd.Emit(OwnerRole, target, buffConf.Id, success,
                    AfterSkillConf.Id, attachResult.Item2, this);
                DoEffectSK(success,target);
            });
        }

    }
}
