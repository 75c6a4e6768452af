/*
 * Hands the next attack turn to each target through SetNextAtkRole and always reports success.
 * When there are several targets, SetNextAtkRole is called once per target, in order.
 */
using cfg.Game;

namespace HotUpdateScripts
{
    /// <summary>
    /// 立即获得下回合类技能
    /// </summary>
    class FightRoundSkill :FightEffectSkill 
    {
        public override float EffectValue { get; protected set; }
        public FightRoundSkill(FightRole role, SkillAfteratkData skillConf) : base(role, skillConf) { }

        protected override void DoLogic()
        {
            FightDebug.Log($"立即获得下一回合类技能执行逻辑...");
            Targets.ForEach(target =>
            {
                OwnerRole.FightBase.SetNextAtkRole(target);
                DoEffectSK(true ,target);

            });
        }
    }
}
