/*
 * Absorbs damage dealt to the owner until its value runs out. OnActivate adds to ShieldValue,
 * either a passed amount or a sum computed from role properties, so stacking through Attach grows
 * the same shield. OnReceiveDamage takes damage out of the shield and sends the remaining value,
 * or ends the buff once a hit reaches or exceeds it.
 */
using cfg.Game;
using System.Collections.Generic;
using Buffs = System.Collections.Generic.Dictionary<int,System.Collections.Generic.List<HotUpdateScripts.FightBuff>>;
namespace HotUpdateScripts
{
    /// <summary>
    /// 护盾
    /// </summary>
    class FightShieldBuff : FightBuff
    {
        /// <summary>
        /// Remaining absorption; Attach reads it after Activate to show it on the icon.
        /// </summary>
        public FixedNumeric ShieldValue = new FixedNumeric(0f);
        /// <summary>
        /// Reused holder for the incoming damage, so it is compared in the same fixed form as
        /// ShieldValue.
        /// </summary>
        private FixedNumeric tempDamage = new FixedNumeric(0f);
        public override void OnActivate(float param)
        {
            //大于0说明有参数传递 赋值
            float addValue = 0;
            if (param > 0)
            {
                addValue = param;
            }
            else
            {
                //没有传值 该buff没有参数 就根据公式计算
                var dataValue = BuffConf.EffectArgu;
                // EffectArgu is read as triples of source (1 means the owner, anything else the
                // source role), property and per-mille. Example: [1, p, 200] with the owner's p at
                // 5000 adds 1000.
                for (int i = 0; i < dataValue.Count;)
                {
                    int sourceType = dataValue[i++];
                    var proType = dataValue[i++];
                    var percent = dataValue[i];
                    var source = sourceType == 1 ? OwnerRole : FromRole;
                    // A property that cannot be read adds nothing.
                    if (FightProperty.TryGetValue(source, proType, out float proValue))
                        addValue += (proValue * percent) / 1000f;
                    i++;
                }
            }        
            ShieldValue.Add(addValue);
        }

        //常驻型护盾
        public override void OnReceiveDamage(DpsData dps)
        {
            // Damage at or below MinHp is left untouched.
            if (dps.finalDmg <= dps.MinHp) return;
            tempDamage.Set(dps.finalDmg);
            // Example: shield 500 and damage 300 leave a shield of 200 and the damage at 0.
            if (tempDamage.Fixed < ShieldValue.Fixed)//减去护盾值后如果血量不为0，则扣除伤害
            {
                ShieldValue.Minus(tempDamage.Value);
                var cmd = new ComMondifyBuff();
                cmd.to = OwnerRole.Data.Rid;
                cmd.gid = GId;
                cmd.buffId = BuffConf.Id;
                cmd.operate = 2;
                cmd.overlapNum = OverlapNum;
                cmd.param = ShieldValue.Value;
                OwnerRole.FightBase.SendCmd(cmd);
                dps.finalDmg = 0;
            }
            else //消耗掉护盾值
            {
                // Example: shield 500 and damage 800 let 300 through; damage equal to the shield
                // also lands here and consumes it.
                dps.finalDmg -= ShieldValue.Value;
                var log = dps.skillLog as FightAfterSkill;
                OwnerRole.FightBase.Eventer.OnLostShield.Emit(dps.from, OwnerRole, log == null ? 0 : log.AfterSkillConf.Id,dps.skillLog);
                End(dps.skillLog);
            }
        }
    }
}
