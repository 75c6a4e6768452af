/*
 * Attaches a configured buff to each target. The buff's config is looked up from the first skill
 * argument, and pre- and post-attach events are raised around the attach. The follow-up effect
 * counts as successful only when the attach reports success.
 */
using cfg.Game;

namespace HotUpdateScripts
{
    class FightAddBuffSkill : FightAfterSkill
    {
        public FightAddBuffSkill(FightRole role, SkillAfteratkData skillConf) : base(role,skillConf)
        {
        }
        protected override void DoLogic()
        {
            
            FightDebug.Log($"AddBuff类技能执行逻辑...");
            Targets.ForEach(target =>
            {
                //获取技能具体配置
                var skillConf = OwnerRole.FightBase.GetSkillConfig(SkillArgs[0],1) as SkillBuffData;
                OwnerRole.FightBase.Eventer.OnPreAddBuff.Emit(OwnerRole, target, skillConf.Id, AfterSkillConf.Id, this);
                // The duration comes from the buff's effect and the fourth argument; the first
                // three arguments go straight to Attach, the first being the same id used for the
                // config lookup.
                var duration = FightArgu.GetBuffDuration(OwnerRole, skillConf.Effect, SkillArgs[3]);
                var result = target.Data.BuffStore.Attach(this, SkillArgs[0], SkillArgs[1], SkillArgs[2], duration);
                var effect = result.Item1 == EffectTipsType.Success;
                OwnerRole.FightBase.Eventer.OnAddBuffEnd.Emit(OwnerRole, target, skillConf.Id, effect, AfterSkillConf.Id, result.Item2 ,this);
                DoEffectSK(effect, target);
            });
        }
    }
}
