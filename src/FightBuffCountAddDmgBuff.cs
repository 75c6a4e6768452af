/*
 * When the owner attacks, adds count × EffectNum × EffectArgu[1] to the damage bonus, where count
 * is how many of the target's buffs have Effect equal to EffectArgu[0]; 3 matches, 2 stacks and 50
 * give 300.
 */
using cfg.Game;

namespace HotUpdateScripts
{
    /// <summary>
    /// 特殊buff-目标每有1个具有特定buff效果的buff时加成伤害
    /// int effect = BuffConf.EffectArgu[0];
    /// int tValue = BuffConf.EffectArgu[1]
    /// </summary>
    class FightBuffCountAddDmgBuff : FightBuff
    {
        public override void OnAttackCheck(DpsData dps)
        {
            int count = 0;
            int effect = BuffConf.EffectArgu[0];
            dps.to.Data.BuffStore.ForEach((buff) =>
            {
                if (buff.BuffConf.Effect == effect)
                {
                    count++;
                }
            });
            int addValue = count * EffectNum * BuffConf.EffectArgu[1];
            dps.finalDmgAdd.AddAppend(addValue);
        }
    }
}
