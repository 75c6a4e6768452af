/*
 * On each attack by the owner, adds EffectNum × EffectArgu[0] to the damage's ignored-defence
 * value, e.g. 2 × 150 = 300.
 */
using cfg;
using cfg.Game;
using GameProto;

namespace HotUpdateScripts
{
    /// <summary>
    ///附加参数有表现一致
    ///(计算伤害无视护甲值)
    /// </summary>
    class FightMathBuff : FightBuff
    {
        public override void OnAttackCheck(DpsData dps)
        {
            int ignoreDefAdd = EffectNum * BuffConf.EffectArgu[0];
            dps.ignoreDef.AddAppend(ignoreDefAdd);
        }
    }
}
