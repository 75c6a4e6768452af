/*
 * Attaches this skill as a passive on every selected target and always runs the follow-up effect
 * as successful, since attaching reports no result.
 */
using cfg.Game;

namespace HotUpdateScripts
{
    class FightAddPasSkill : FightAfterSkill
    {
        public FightAddPasSkill(FightRole role, SkillAfteratkData skillConf) : base(role,skillConf)
        {
        }
        protected override void DoLogic()
        {
            
            FightDebug.Log($"AddPas类技能执行逻辑...");
            Targets.ForEach(target =>
            {
                target.Data.PassiveStore.Attach(this);
                DoEffectSK(true,target);
            });
        }
    }
}
