/*
 * On activation only records a target buff effect and a duration amount in its two properties.
 */
using System;
using cfg.Game;
using GameProto;
using System.Collections.Generic;

namespace HotUpdateScripts
{
    /// <summary>
    /// 修改某些类型Buff的持续时间
    /// </summary>
    class FightModifyBuffDurationBuff : FightBuff
    {
        public int BuffEffect { get; private set; }

        /// <summary>
        /// Separate from the base countdown read through Round.
        /// </summary>
        public int Duration { get; private set; }

        public override void OnActivate(float param)
        {
            List<int> EffArgus = BuffConf.EffectArgu;
            if (EffArgus.Count < 2)
            {
                FightDebug.Error(String.Format("buff效果参数配置错误 ID={0},参数[buff效果类型][修改持续时间]", BuffConf.Id));
                return;
            }
            
            {
                BuffEffect = EffArgus[0];
                // A nonzero param overrides EffectArgu[1]; the product truncates, so 1.5 × 1 gives
                // 1 and 2 × 3 gives 6.
                float duration = param != 0 ? param : EffArgus[1];
                Duration = (int)(duration * EffectNum);
            }

        }
    }
}
