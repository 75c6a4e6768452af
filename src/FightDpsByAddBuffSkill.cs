/*
 * Attaches a buff whose strength comes from the EffectValue of the skill named by SourceSkillId,
 * scaled per mille by SkillArgs[4]. SkillArgs[0] is the buff id, and [1] through [3] are passed to
 * Attach unchanged. The strength is computed once and shared by all targets.
 */
using cfg.Game;

namespace HotUpdateScripts
{
    /// <summary>
    /// 加dpsbuff类技能
    /// </summary>
    class FightDpsByAddBuffSkill : FightAfterSkill
    {

        public FightDpsByAddBuffSkill(FightRole role, SkillAfteratkData skillConf) : base(role, skillConf)
        {
        }

        protected override void DoLogic()
        {
            FightDebug.Log($"DpsByAddBuff类技能执行逻辑...{SourceSkillId}");
            var src = OwnerRole.GetAfterAtk(SourceSkillId) as FightEffectSkill;
            // Stops before touching any target when the source skill cannot be found or is not a
            // FightEffectSkill.
            if (src == null)
            {
                FightDebug.Error("获取上一个技能失败");
                return;
            }
            var pre = SkillArgs[4];

            // For example, if the source dealt 5000 in total and pre is 300, each target's buff
            // gets a value of 1500.
            var value = src.EffectValue * (pre / 1000f);
            Targets.ForEach(target =>
            {
                var conf = OwnerRole.FightBase.GetSkillConfig(SkillArgs[0]) as SkillBuffData;
                OwnerRole.FightBase.Eventer.OnPreAddBuff.Emit(OwnerRole, target, conf.Id, AfterSkillConf.Id, this);

                var attachResult = target.Data.BuffStore.Attach(this, SkillArgs[0], SkillArgs[1], SkillArgs[2]
                    , SkillArgs[3], value
                );
                var success = attachResult.Item1 == EffectTipsType.Success;
                OwnerRole.FightBase.Eventer.OnAddBuffEnd.Emit(OwnerRole, target, conf.Id, success,
                    AfterSkillConf.Id, attachResult.Item2, this);
                DoEffectSK(success,target);
            });
        }

    }
}
