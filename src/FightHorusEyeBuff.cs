/*
 * Totals the DpsValue of every calculated damage whose target is on the other side from the owner.
 * When the buff ends, it deals the owner that total × EffectNum × EffectArgu[0] thousandths as
 * direct damage, without the attack, hit and formula steps.
 */
using cfg.Game;
using GameProto;

namespace HotUpdateScripts
{
    /// <summary>
    ///结束时给自己附加累计伤害×{1}‰的伤害
    ///1:千分比
    /// </summary>
    class FightHorusEyeBuff : FightBuff
    {
        private float TotalDamage;

        protected override void AddEventer()
        {
            Register(FightEventType.CalcDps, OnReceiveEvent);
        }

        private bool CheckTarget(EventChecker checker)
        {
            return checker.Target != null && !(checker.Target.Data.Side == OwnerRole.Data.Side);
        }

        private void OnReceiveEvent(EventChecker checker, ISkill skill)
        {
            if (!CheckTarget(checker))
                return;
            // Only the target's side is checked, so damage from any role to the owner's opponents
            // counts.
            TotalDamage += checker.DpsValue;
        }

        protected override void OnPreEnd(ISkill skill)
        {
            if (FightDps.PreDamageCheck(OwnerRole))
                return;
            DpsData dps = new DpsData();
            //真实最终伤害
            //计算伤害
            dps.finalDmg = (TotalDamage * EffectNum) * BuffConf.EffectArgu[0] / 1000f;
            if (dps.finalDmg < 1)
                return;
            dps.dmg = dps.finalDmg;
            OwnerRole.ReceiveDamage(FromRole, dps.finalDmg, null);
            ComModifyHealth comHp = new ComModifyHealth();
            comHp.from = FromRole.Data.Rid;
            comHp.to = OwnerRole.Data.Rid;
            comHp.num = dps.dmg * -1;
            comHp.nhp = OwnerRole.CurrentHealth.Value;
            comHp.mhp = OwnerRole.CurrentHealth.MaxValue;
            OwnerRole.FightBase.SendCmd(comHp);
        }
    }
}
