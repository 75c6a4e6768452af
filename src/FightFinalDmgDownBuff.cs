using cfg.Game;

namespace HotUpdateScripts
{
    /// <summary>
    /// 减伤千分比
    /// 附加参数1： 千分比
    /// </summary>
    class FightFinalDmgDownBuff : FightBuff
    {
        public override void OnBeHitCheck(DpsData dps)
        {
            // Per-mille reduction scaled by stack count and appended as a negative, e.g. 150 × 2
            // stacks appends -300.
            dps.finalDmgAdd.AddAppend(-BuffConf.EffectArgu[0] * EffectNum); 
        }
    }
}
