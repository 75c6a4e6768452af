/*
 * Deals damage to each target through FightDps.GetFightDamage, passing EffectNum as an extra
 * input. It applies the final amount, sends a health command and raises the pre and post damage
 * events. EffectValue sums the raw damage over all targets, and Clear zeroes EffectNum after the
 * base reset.
 */
using cfg.Game;

namespace HotUpdateScripts
{
    /// <summary>
    /// buff伤害类技能
    /// </summary>
    class FightBuffDmgSkill : FightEffectSkill
    {

        /// <summary>
        /// Extra input to the damage calculation; within this class only Clear writes it, setting
        /// it back to 0.
        /// </summary>
        public int EffectNum;

        public override float EffectValue { get; protected set; }

        public FightBuffDmgSkill(FightRole role, SkillAfteratkData skillConf) : base(role, skillConf)
        {
        }

        protected override void DoLogic()
        {
            FightDebug.Log($"buff伤害类技能执行逻辑...");

            Targets.ForEach(target =>
            {
                OwnerRole.FightBase.Eventer.OnPreDamage.Emit(OwnerRole, target, AfterSkillConf.Id, this);
                // 技能对目标造成的伤害值
                var result = FightDps.GetFightDamage(this, target, EffectNum);
                FightDebug.Log(
                    $"$$$$${target.Data.UniqueId} 接收伤害{result.dmg},实际扣血={result.finalDmg}...");
                target.ReceiveDamage(OwnerRole, result.finalDmg, this);
                // A LostHold modify type marks the hit as not normal, and that flag is what
                // DoEffectSK receives as its success value.
                var isNormal = result.modifyType != (int)ModifyHpType.LostHold;
                ComModifyHealth comModify = new ComModifyHealth();
                comModify.from = OwnerRole.Data.Rid;
                comModify.to = target.Data.Rid;
                // num carries the negated raw damage while the target actually loses
                // result.finalDmg. nhp and mhp are read after ReceiveDamage, so they show the
                // health that remains.
                comModify.num = result.dmg * -1;
                comModify.nhp = target.CurrentHealth.Value;
                comModify.mhp = target.CurrentHealth.MaxValue;
                comModify.modifyType = result.modifyType;
                OwnerRole.FightBase.SendCmd(comModify);
                // Accumulates dmg rather than finalDmg across every target hit in this cast.
                EffectValue += result.dmg;
                OwnerRole.FightBase.Eventer.OnDamage.Emit(OwnerRole, target, result.dmg, AfterSkillConf.Id,
                    this);
                DoEffectSK(isNormal,target);
            });
        }

        public override void Clear()
        {
            base.Clear();
            EffectNum = 0;
        }
    }
}
