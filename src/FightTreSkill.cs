/*
 * Healing skill that handles each target in turn. It computes the cure through FightDps, adds any
 * overflow to EffectValue, and emits pre-heal and post-heal events around ReceiveCure. It then
 * sends a health command carrying the target's healed and maximum health to FightBase.
 */
using cfg.Game;

namespace HotUpdateScripts
{
    class FightTreSkill : FightEffectSkill
    {
        /// <summary>
        /// Overflow accumulates across targets and casts until Clear resets it.
        /// </summary>
        public override float EffectValue { get; protected set; }

        public FightTreSkill(FightRole role, SkillAfteratkData skillConf) : base(role, skillConf)
        {

        }

        protected override void DoLogic()
        {
            FightDebug.Log("治疗类技能执行逻辑...");
            Targets.ForEach((target) =>
            {
                bool takeEffect = false;

                var data = FightDps.GetFightCure(this, target);
                // Success depends on the base heal, not the final one.
                takeEffect = data.baseTre != 0;
                // Overflow is measured before ReceiveCure changes current health.
                EffectValue += target.CurrentHealth.Overflow(data.finalTre);           
                OwnerRole.FightBase.Eventer.OnPreTre.Emit(OwnerRole, target, AfterSkillConf.Id, this);
                target.ReceiveCure(OwnerRole, data.finalTre, this);
                target.FightBase.Eventer.OnTreEnd.Emit(OwnerRole, target, data.finalTre, AfterSkillConf.Id, this);


                ComModifyHealth cmd = new ComModifyHealth();
                cmd.from = OwnerRole.Data.Rid;
                cmd.to = target.Data.Rid;
                cmd.num = data.finalTre;
                // This is read after ReceiveCure, so the command carries the healed value.
                cmd.nhp = target.CurrentHealth.Value;
                cmd.mhp = target.CurrentHealth.MaxValue;
                OwnerRole.FightBase.SendCmd(cmd);

                DoEffectSK(takeEffect, target);
            });
        }


        public override void Clear()
        {
            base.Clear();
            EffectValue = 0;
        }
    }
}
