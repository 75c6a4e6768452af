/*
 * Reads and writes a FightRole's combat attributes by integer id. TryGetValue first matches
 * PropertyType ids, which give final values or health figures from CurrentHealth; otherwise it
 * falls back to Get, which maps an AttributeType id to one stored component of an attribute.
 * TrySetValue maps an AttributeType id to an attribute and one of its components and adds or
 * subtracts the amount. It then calls OnChange and raises OnRoleProChange on the role's FightBase.
 * The two max-HP ids take their own path through CurrentHealth and return early.
 */
using cfg.Game;
using GameProto;

namespace HotUpdateScripts
{
    class FightProperty
    {


        /// <summary>
        /// Returns a stored component, not the attribute's final value, so a caller asking for
        /// AtkBuff gets only the buff part of attack. Max-HP parts come from CurrentHealth;
        /// everything else comes from role.Data. Unknown ids are logged and give null, which
        /// TryGetValue turns into false with 0.
        /// </summary>
        private static FixedNumeric Get(FightRole role, int attributeType)
        {
            switch (attributeType)
            {
                case (int)AttributeType.CurrMaxHpAppend:
                    // Both max-HP components are read from their BaseValue on CurrentHealth, not
                    // from role.Data.
                    return role.CurrentHealth.CurrMaxHpAppend.BaseValue;
                case (int)AttributeType.CurrMaxHpPro:
                    return role.CurrentHealth.CurrMaxHpPro.BaseValue;

                // Attack, defence and speed each expose four separately addressable components:
                // append, pro, buff and buff-pro.
                case (int)AttributeType.AtkAppend:
                    return role.Data.Atk.AppendValue;
                case (int)AttributeType.AtkPro:
                    return role.Data.Atk.ProValue;
                case (int)AttributeType.AtkBuff:
                    return role.Data.Atk.BuffValue;
                case (int)AttributeType.AtkBuffPro:
                    return role.Data.Atk.BuffProValue;

                case (int)AttributeType.DefAppend:
                    return role.Data.Def.AppendValue;
                case (int)AttributeType.DefPro:
                    return role.Data.Def.ProValue;
                case (int)AttributeType.DefBuff:
                    return role.Data.Def.BuffValue;
                case (int)AttributeType.DefBuffPro:
                    return role.Data.Def.BuffProValue;
                //Speed
                case (int)AttributeType.SpeedAppend:
                    return role.Data.Speed.AppendValue;
                case (int)AttributeType.SpeedPro:
                    return role.Data.Speed.ProValue;
                case (int)AttributeType.SpeedBuff:
                    return role.Data.Speed.BuffValue;
                case (int)AttributeType.SpeedBuffPro:
                    return role.Data.Speed.BuffProValue;

                //Critical
                case (int)AttributeType.CriticalBuff:
                    return role.Data.Critical.BuffValue;
                case (int)AttributeType.CriticalPowerBuff:
                    return role.Data.CriticalPower.BuffValue;

                case (int)AttributeType.EffectiveHitBuff:
                    return role.Data.EffectHit.BuffValue;
                case (int)AttributeType.EfectResistBuff:
                    return role.Data.EfectResist.BuffValue;

                // Operate is read from its base component, which is also the component TrySetValue
                // changes for this id.
                case (int)AttributeType.OperateBase:
                    return role.Data.Operate.BaseValue;

                // Get reads this id from BaseValue, while TrySetValue writes it through BuffValue;
                // the same holds for the single-component attributes below.
                case (int)AttributeType.DamRe:
                    return role.Data.DamRe.BaseValue;

                case (int)AttributeType.CauseDam:
                    return role.Data.CauseDam.BaseValue;

                case (int)AttributeType.LostHold:
                    return role.Data.LostHold.BaseValue;

                case (int)AttributeType.UnderStand:
                    return role.Data.UnderStand.BaseValue;

                case (int)AttributeType.TreAdd:
                    return role.Data.TreAdd.BaseValue;

                case (int)AttributeType.BeTreAdd:
                    return role.Data.BeTreAdd.BaseValue;
                //直觉				
                case (int)AttributeType.IntuitionCauseDam:
                    return role.Data.IntuitionCauseDam.BaseValue;

                //诚心				
                case (int)AttributeType.SincereCauseDam:
                    return role.Data.SincereCauseDam.BaseValue;

                //同情				
                case (int)AttributeType.EmpathyCauseDam:
                    return role.Data.EmpathyCauseDam.BaseValue;

                //责任				
                case (int)AttributeType.DutyCauseDam:
                    return role.Data.DutyCauseDam.BaseValue;

                //直觉				
                case (int)AttributeType.IntuitionDamRe:
                    return role.Data.IntuitionDamRe.BaseValue;

                //诚心				
                case (int)AttributeType.SincereDamRe:
                    return role.Data.SincereDamRe.BaseValue;

                //同情				
                case (int)AttributeType.EmpathyDamRe:
                    return role.Data.EmpathyDamRe.BaseValue;

                //责任				
                case (int)AttributeType.DutyDamRe:
                    return role.Data.DutyDamRe.BaseValue;

                //目标了失去的生命值时会增加本次伤害的暴击率				
                case (int)AttributeType.TargetLostHpCritDam:
                    return role.Data.TargetLostHpCritDam.BaseValue;

                //使目标造成的伤害降低			
                case (int)AttributeType.TargetLostHpCauseDam:
                    return role.Data.TargetLostHpCauseDam.BaseValue;

                //（目标当前生命值/目标最大生命值）低于20%时受到的暴击伤害增加		
                case (int)AttributeType.TargetCurrentHpCritDam:
                    return role.Data.TargetCurrentHpCritDam.BaseValue;

                //角色释放技能时自身及召唤物额外对目标造成伤害		
                case (int)AttributeType.ExtraDmg:
                    return role.Data.ExtraDmg.BaseValue;

                //角色或者召唤物被攻击时有几率反击对攻击者造成伤害		
                case (int)AttributeType.BeatBackCauseDam:
                    return role.Data.BeatBackCauseDam.BaseValue;

                //吸血属性（吸血属性影响角色普攻、技能、大招技能得到的回血量）		
                case (int)AttributeType.SuckBlood:
                    return role.Data.SuckBlood.BaseValue;

                //回复血量增益属性		
                case (int)AttributeType.RebirthHpAdd:
                    return role.Data.RebirthHpAdd.BaseValue;

                //操控回复增益属性		
                case (int)AttributeType.RebirthOperateAdd:
                    return role.Data.RebirthOperateAdd.BaseValue;

                //暴击伤害降低			
                case (int)AttributeType.CritDamRe:
                    return role.Data.CritDamRe.BaseValue;

                //1技能治疗效果增益					
                case (int)AttributeType.Skill1TreAdd:
                    return role.Data.Skill1TreAdd.BaseValue;

                //2技能治疗效果增益					
                case (int)AttributeType.Skill2TreAdd:
                    return role.Data.Skill2TreAdd.BaseValue;

                //3技能治疗效果增益					
                case (int)AttributeType.Skill3TreAdd:
                    return role.Data.Skill3TreAdd.BaseValue;

                //4技能治疗效果增益					
                case (int)AttributeType.Skill4TreAdd:
                    return role.Data.Skill4TreAdd.BaseValue;
                //1技能暴击伤害增益
                case (int)AttributeType.Skill1CritCauseDam:
                    return role.Data.Skill1CritCauseDam.BaseValue;
                //2技能暴击伤害增益
                case (int)AttributeType.Skill2CritCauseDam:
                    return role.Data.Skill2CritCauseDam.BaseValue;
                //3技能暴击伤害增益
                case (int)AttributeType.Skill3CritCauseDam:
                    return role.Data.Skill3CritCauseDam.BaseValue;
                //4技能暴击伤害增益	
                case (int)AttributeType.Skill4CritCauseDam:
                    return role.Data.Skill4CritCauseDam.BaseValue;

                 //1技能命中伤害增益
                case (int)AttributeType.Skill1HitAdd:
                    return role.Data.Skill1HitAdd.BaseValue;
                //2技能命中伤害增益
                case (int)AttributeType.Skill2HitAdd:
                    return role.Data.Skill2HitAdd.BaseValue;
                //3技能命中伤害增益
                case (int)AttributeType.Skill3HitAdd:
                    return role.Data.Skill3HitAdd.BaseValue;
                //4技能命中伤害增益	
                case (int)AttributeType.Skill4HitAdd:
                    return role.Data.Skill4HitAdd.BaseValue;

            }
            // Reached for any id without a case above, including DamAdd and CauseDamAdd, which
            // TrySetValue accepts but Get does not map.
            FightDebug.Log("属性暂未绑定:" + attributeType);
            return null;
        }


        /// <summary>
        /// Tries PropertyType ids first and only then passes the id to Get as an AttributeType.
        /// Both enums share this one int switch, so an AttributeType value equal to one of the
        /// PropertyType values listed here is read as that PropertyType. Returns false with pValue
        /// 0 when neither matches.
        /// </summary>
        public static bool TryGetValue(FightRole role, int attributeType, out float pValue)
        {
            switch (attributeType)
            {
                //最大生命值
                case (int)PropertyType.MaxHp:
                    // MaxHp and CurrMaxHp are separate health values, and both give their final
                    // Value rather than a component.
                    pValue = role.CurrentHealth.MaxHp.Value;
                    return true;
                case (int)PropertyType.CurrMaxHp:// 当前最大生命值
                    pValue = role.CurrentHealth.CurrMaxHp.Value;
                    return true;
                case (int)PropertyType.Hp:// 当前生命值
                    pValue = role.CurrentHealth.Hp.Value;
                    return true;
                //战场单位实时属性变化
                case (int)PropertyType.Atk: // 攻击力
                    pValue = role.Data.Atk.Value;
                    return true;
                case (int)PropertyType.Def: // 防御力
                    pValue = role.Data.Def.Value;
                    return true;
                case (int)PropertyType.Speed: // 速度
                    pValue = role.Data.Speed.Value;
                    return true;
                case (int)PropertyType.Critical:  // 暴击概率
                    pValue = role.Data.Critical.Value;
                    return true;
                case (int)PropertyType.CriticalPower:  // 暴击伤害
                    pValue = role.Data.CriticalPower.Value;
                    return true;
                case (int)PropertyType.EffectiveHit: // 效果命中
                    pValue = role.Data.EffectHit.Value;
                    return true;
                case (int)PropertyType.EfectResist: // 效果抵抗
                    pValue = role.Data.EfectResist.Value;
                    return true;
                case (int)PropertyType.LoseHp: // 当前损失的血量
                    // LoseHp is whatever CurrentHealth.Deduct returns, unscaled, unlike the two
                    // percentage readings below.
                    pValue = role.CurrentHealth.Deduct();
                    return true;
                case (int)PropertyType.LoseHpPro: // 已经损失血量百分比
                    // Both percentage readings are scaled by 1000, so a returned 0.25 becomes 250
                    // and 1 becomes 1000.
                    pValue = role.CurrentHealth.LostPercent() * 1000;
                    return true;
                case (int)PropertyType.HpPro: // 血量百分比
                    pValue = role.CurrentHealth.Percent() * 1000;
                    return true;
                default:
                    // The fallback reads one stored component by AttributeType id and reports that
                    // component's Value.
                    FixedNumeric pro = Get(role, attributeType);
                    if (pro != null)
                    {
                        pValue = pro.Value;
                        return true;
                    }

                    pValue = 0;
                    return false;
            }
        }

        /// <summary>
        /// Applies a delta to one component: with add true pValue is added, otherwise subtracted,
        /// and no clamping is done here. On success the attribute is recomputed and OnRoleProChange
        /// fires. Unmapped ids are logged and return false without firing anything.
        /// </summary>
        public static bool TrySetValue(FightRole role, int attributeType, float pValue, bool add)
        {
            // proValue is the attribute to recompute, proNumeric the component to change and
            // chgPro the id reported in the event. Leaving chgPro at None makes the event carry
            // the raw attributeType instead.
            AttributeNumeric proValue = null;
            FixedNumeric proNumeric = null;
            PropertyType chgPro = PropertyType.None;

            switch (attributeType)
            {
                //生命上限改变	
                case (int)AttributeType.CurrMaxHpAppend:
                    // The changed component is recomputed first and CurrentHealth after it, so the
                    // health object updates from the already changed part. The event reports
                    // CurrMaxHp, and the method returns before the shared tail below.
                    FixedNumeric num2 = role.CurrentHealth.CurrMaxHpAppend.BaseValue;
                    float finalVal2 = add ? num2.Add(pValue) : num2.Minus(pValue);

                    role.CurrentHealth.CurrMaxHpAppend.OnChange();
                    role.CurrentHealth.OnChange();
                    role.FightBase.Eventer.OnRoleProChange.Emit(role, (int)PropertyType.CurrMaxHp);
                    return true;
                // The pro component of max HP follows the same order and also reports CurrMaxHp.
                case (int)AttributeType.CurrMaxHpPro:
                    FixedNumeric num3 = role.CurrentHealth.CurrMaxHpPro.BaseValue;
                    float finalVal3 = add ? num3.Add(pValue) : num3.Minus(pValue);

                    role.CurrentHealth.CurrMaxHpPro.OnChange();
                    role.CurrentHealth.OnChange();
                    role.FightBase.Eventer.OnRoleProChange.Emit(role, (int)PropertyType.CurrMaxHp);
                    return true;

                case (int)AttributeType.AtkAppend:
                    // Each of the four attack components reports PropertyType.Atk, so listeners
                    // learn that attack changed but not which part; defence and speed below follow
                    // the same pattern with their own ids.
                    proValue = role.Data.Atk;
                    proNumeric = role.Data.Atk.AppendValue;
                    chgPro = PropertyType.Atk;
                    break;
                case (int)AttributeType.AtkPro:
                    proValue = role.Data.Atk;
                    proNumeric = role.Data.Atk.ProValue;
                    chgPro = PropertyType.Atk;
                    break;
                case (int)AttributeType.AtkBuff:
                    proValue = role.Data.Atk;
                    proNumeric = role.Data.Atk.BuffValue;
                    chgPro = PropertyType.Atk;
                    break;
                case (int)AttributeType.AtkBuffPro:
                    proValue = role.Data.Atk;
                    proNumeric = role.Data.Atk.BuffProValue;
                    chgPro = PropertyType.Atk;
                    break;

                case (int)AttributeType.DefAppend:
                    proValue = role.Data.Def;
                    proNumeric = role.Data.Def.AppendValue;
                    chgPro = PropertyType.Def;
                    break;
                case (int)AttributeType.DefPro:
                    proValue = role.Data.Def;
                    proNumeric = role.Data.Def.ProValue;
                    chgPro = PropertyType.Def;
                    break;
                case (int)AttributeType.DefBuff:
                    proValue = role.Data.Def;
                    proNumeric = role.Data.Def.BuffValue;
                    chgPro = PropertyType.Def;
                    break;
                case (int)AttributeType.DefBuffPro:
                    proValue = role.Data.Def;
                    proNumeric = role.Data.Def.BuffProValue;
                    chgPro = PropertyType.Def;
                    break;

                //Speed
                case (int)AttributeType.SpeedAppend:
                    proValue = role.Data.Speed;
                    proNumeric = role.Data.Speed.AppendValue;
                    chgPro = PropertyType.Speed;
                    break;
                case (int)AttributeType.SpeedPro:
                    proValue = role.Data.Speed;
                    proNumeric = role.Data.Speed.ProValue;
                    chgPro = PropertyType.Speed;
                    break;
                case (int)AttributeType.SpeedBuff:
                    proValue = role.Data.Speed;
                    proNumeric = role.Data.Speed.BuffValue;
                    chgPro = PropertyType.Speed;
                    break;
                case (int)AttributeType.SpeedBuffPro:
                    proValue = role.Data.Speed;
                    proNumeric = role.Data.Speed.BuffProValue;
                    chgPro = PropertyType.Speed;
                    break;

                //Critical
                case (int)AttributeType.CriticalBuff:
                    proValue = role.Data.Critical;
                    proNumeric = role.Data.Critical.BuffValue;
                    chgPro = PropertyType.Critical;
                    break;
                case (int)AttributeType.CriticalPowerBuff:
                    proValue = role.Data.CriticalPower;
                    proNumeric = role.Data.CriticalPower.BuffValue;
                    chgPro = PropertyType.CriticalPowerBuff;
                    break;

                // Effect hit reports EffectiveHit, while effect resist reports EfectResistBuff,
                // matching the critical pair above.
                case (int)AttributeType.EffectiveHitBuff:
                    proValue = role.Data.EffectHit;
                    proNumeric = role.Data.EffectHit.BuffValue;
                    chgPro = PropertyType.EffectiveHit;
                    break;
                case (int)AttributeType.EfectResistBuff:
                    proValue = role.Data.EfectResist;
                    proNumeric = role.Data.EfectResist.BuffValue;
                    chgPro = PropertyType.EfectResistBuff;
                    break;
                // Operate changes its BaseValue component; the single-component attributes after
                // it change BuffValue instead.
                case (int)AttributeType.OperateBase:
                    proValue = role.Data.Operate;
                    proNumeric = role.Data.Operate.BaseValue;
                    chgPro = PropertyType.Operate;
                    break;
               
                //旧enum中PropertyType的DamAdd对应新arrt中的DamRe (修正表格Argu中对应的属性值被反转的问题 2020年10月21日 15:53:51)
                case (int)AttributeType.DamRe:
                    proValue = role.Data.DamRe;
                    proNumeric = role.Data.DamRe.BuffValue;
                    chgPro = PropertyType.DamRe;
                    break;
                // DamAdd changes the same DamRe buff component and reports the same id as DamRe,
                // so either id in config reaches this attribute.
                case (int)AttributeType.DamAdd:
                    proValue = role.Data.DamRe;
                    proNumeric = role.Data.DamRe.BuffValue;
                    chgPro = PropertyType.DamRe;
                    break;
                case (int)AttributeType.CauseDam:
                    proValue = role.Data.CauseDam;
                    proNumeric = role.Data.CauseDam.BuffValue;
                    chgPro = PropertyType.CauseDam;
                    break;
                // CauseDamAdd likewise shares CauseDam's buff component and its reported id.
                case (int)AttributeType.CauseDamAdd:
                    proValue = role.Data.CauseDam;
                    proNumeric = role.Data.CauseDam.BuffValue;
                    chgPro = PropertyType.CauseDam;
                    break;

                // LostHold and UnderStand are the last cases that report a PropertyType id of
                // their own.
                case (int)AttributeType.LostHold:
                    proValue = role.Data.LostHold;
                    proNumeric = role.Data.LostHold.BuffValue;
                    chgPro = PropertyType.LostHold;
                    break;
                case (int)AttributeType.UnderStand:
                    proValue = role.Data.UnderStand;
                    proNumeric = role.Data.UnderStand.BuffValue;
                    chgPro = PropertyType.UnderStand;
                    break;
                //直觉				
                case (int)AttributeType.IntuitionCauseDam:
                    proValue = role.Data.IntuitionCauseDam;
                    proNumeric = role.Data.IntuitionCauseDam.BuffValue;
                    break;
                //诚心				
                case (int)AttributeType.SincereCauseDam:
                    proValue = role.Data.SincereCauseDam;
                    proNumeric = role.Data.SincereCauseDam.BuffValue;
                    break;
                //同情				
                case (int)AttributeType.EmpathyCauseDam:
                    proValue = role.Data.EmpathyCauseDam;
                    proNumeric = role.Data.EmpathyCauseDam.BuffValue;
                    break;
                //责任				
                case (int)AttributeType.DutyCauseDam:
                    proValue = role.Data.DutyCauseDam;
                    proNumeric = role.Data.DutyCauseDam.BuffValue;
                    break;
                //直觉				
                case (int)AttributeType.IntuitionDamRe:
                    proValue = role.Data.IntuitionDamRe;
                    proNumeric = role.Data.IntuitionDamRe.BuffValue;
                    break;
                //诚心				
                case (int)AttributeType.SincereDamRe:
                    proValue = role.Data.SincereDamRe;
                    proNumeric = role.Data.SincereDamRe.BuffValue;
                    break;
                //同情				
                case (int)AttributeType.EmpathyDamRe:
                    proValue = role.Data.EmpathyDamRe;
                    proNumeric = role.Data.EmpathyDamRe.BuffValue;
                    break;
                //责任				
                case (int)AttributeType.DutyDamRe:
                    proValue = role.Data.DutyDamRe;
                    proNumeric = role.Data.DutyDamRe.BuffValue;
                    break;
                //目标了失去的生命值时会增加本次伤害的暴击率				
                case (int)AttributeType.TargetLostHpCritDam:
                    proValue = role.Data.TargetLostHpCritDam;
                    proNumeric = role.Data.TargetLostHpCritDam.BuffValue;
                    break;
                //使目标造成的伤害降低			
                case (int)AttributeType.TargetLostHpCauseDam:
                    proValue = role.Data.TargetLostHpCauseDam;
                    proNumeric = role.Data.TargetLostHpCauseDam.BuffValue;
                    break;
                //（目标当前生命值/目标最大生命值）低于20%时受到的暴击伤害增加		
                case (int)AttributeType.TargetCurrentHpCritDam:
                    proValue = role.Data.TargetCurrentHpCritDam;
                    proNumeric = role.Data.TargetCurrentHpCritDam.BuffValue;
                    break;
                //角色释放技能时自身及召唤物额外对目标造成伤害		
                case (int)AttributeType.ExtraDmg:
                    proValue = role.Data.ExtraDmg;
                    proNumeric = role.Data.ExtraDmg.BuffValue;
                    break;
                //角色或者召唤物被攻击时有几率反击对攻击者造成伤害		
                case (int)AttributeType.BeatBackCauseDam:
                    proValue = role.Data.BeatBackCauseDam;
                    proNumeric = role.Data.BeatBackCauseDam.BuffValue;
                    break;
                //吸血属性（吸血属性影响角色普攻、技能、大招技能得到的回血量）		
                case (int)AttributeType.SuckBlood:
                    proValue = role.Data.SuckBlood;
                    proNumeric = role.Data.SuckBlood.BuffValue;
                    break;
                //回复血量增益属性		
                case (int)AttributeType.RebirthHpAdd:
                    proValue = role.Data.RebirthHpAdd;
                    proNumeric = role.Data.RebirthHpAdd.BuffValue;
                    break;
                //操控回复增益属性		
                case (int)AttributeType.RebirthOperateAdd:
                    proValue = role.Data.RebirthOperateAdd;
                    proNumeric = role.Data.RebirthOperateAdd.BuffValue;
                    break;
                //暴击伤害降低			
                case (int)AttributeType.CritDamRe:
                    proValue = role.Data.CritDamRe;
                    proNumeric = role.Data.CritDamRe.BuffValue;
                    break;
                //1技能治疗效果增益					
                case (int)AttributeType.Skill1TreAdd:
                    proValue = role.Data.Skill1TreAdd;
                    proNumeric = role.Data.Skill1TreAdd.BuffValue;
                    break;
                //2技能治疗效果增益					
                case (int)AttributeType.Skill2TreAdd:
                    proValue = role.Data.Skill2TreAdd;
                    proNumeric = role.Data.Skill2TreAdd.BuffValue;
                    break;
                //3技能治疗效果增益					
                case (int)AttributeType.Skill3TreAdd:
                    proValue = role.Data.Skill3TreAdd;
                    proNumeric = role.Data.Skill3TreAdd.BuffValue;
                    break;
                //4技能治疗效果增益					
                case (int)AttributeType.Skill4TreAdd:
                    proValue = role.Data.Skill4TreAdd;
                    proNumeric = role.Data.Skill4TreAdd.BuffValue;
                    break;
                //1技能暴击伤害增益
                case (int)AttributeType.Skill1CritCauseDam:
                    proValue = role.Data.Skill1CritCauseDam;
                    proNumeric = role.Data.Skill1CritCauseDam.BuffValue;
                    break;
                //2技能暴击伤害增益
                case (int)AttributeType.Skill2CritCauseDam:
                    proValue = role.Data.Skill2CritCauseDam;
                    proNumeric = role.Data.Skill2CritCauseDam.BuffValue;
                    break;
                //3技能暴击伤害增益
                case (int)AttributeType.Skill3CritCauseDam:
                    proValue = role.Data.Skill3CritCauseDam;
                    proNumeric = role.Data.Skill3CritCauseDam.BuffValue;
                    break;
                //4技能暴击伤害增益	
                case (int)AttributeType.Skill4CritCauseDam:
                    proValue = role.Data.Skill4CritCauseDam;
                    proNumeric = role.Data.Skill4CritCauseDam.BuffValue;
                    break;

                  //1技能命中伤害增益
                case (int)AttributeType.Skill1HitAdd:
                    proValue = role.Data.Skill1HitAdd;
                    proNumeric = role.Data.Skill1HitAdd.BuffValue;
                    break;
                //2技能命中伤害增益
                case (int)AttributeType.Skill2HitAdd:
                    proValue = role.Data.Skill2HitAdd;
                    proNumeric = role.Data.Skill2HitAdd.BuffValue;
                    break;
                //3技能命中伤害增益
                case (int)AttributeType.Skill3HitAdd:
                    proValue = role.Data.Skill3HitAdd;
                    proNumeric = role.Data.Skill3HitAdd.BuffValue;
                    break;
                //4技能命中伤害增益	
                case (int)AttributeType.Skill4HitAdd:
                    proValue = role.Data.Skill4HitAdd;
                    proNumeric = role.Data.Skill4HitAdd.BuffValue;
                    break;
            }

            // proValue stays null only for ids without a case, and every case that sets it also
            // sets proNumeric, so the tail below uses both together.
            if (proValue == null)
            {
                FightDebug.Log("属性暂未绑定:" + attributeType);
                return false;
            }

            float finalVal = add ? proNumeric.Add(pValue) : proNumeric.Minus(pValue);
            // OnChange runs after the component is changed and before the event, so
            // OnRoleProChange handlers run after the attribute has been told of the change.
            proValue.OnChange();
            // AtkBuff, for example, reports PropertyType.Atk, while SuckBlood reports the
            // SuckBlood AttributeType value itself.
            role.FightBase.Eventer.OnRoleProChange.Emit(role, chgPro == PropertyType.None ? attributeType : (int)chgPro);
            return true;
        }
    }


    /// <summary>
    /// A plain holder pairing a property id with a flag and a float buff value; it has no behaviour
    /// of its own.
    /// </summary>
    class PropertyArgu
    {
        public int ProType;
        public bool QuaType;
        public float buffValue;
    }


}
