/*
 * Holds every buff on one role. Buffs are grouped in a dictionary from buff config id to the live
 * FightBuff instances of that id. Alongside it, HasBuffTypes gets one BuffType entry per created
 * instance, so type checks need no scan. Attach is the entry point: it rolls the skill's chance,
 * loads the config, runs the rely/coexist, hit-versus-resist and immunity gates, then either
 * stacks onto existing instances or builds a new one through CreateBuff, and reports through
 * SendLog. RemoveBuff and Clear keep both collections in step. OwnerRole must be set before
 * Attach, SendLog or CheckAddEffect run, because they read it.
 */
using cfg.Game;
using System;
using System.Collections.Generic;
using System.Linq;
using Buffs = System.Collections.Generic.Dictionary<int,System.Collections.Generic.List<HotUpdateScripts.FightBuff>>;

namespace HotUpdateScripts
{
    public class BuffStore
    {
        /// <summary>
        /// Role the buffs sit on; Attach copies it onto each new buff and uses its Rid to address
        /// every command it sends.
        /// </summary>
        public FightRole OwnerRole;
        /// <summary>
        /// Key is the buff config id passed to Attach; a key keeps its list, possibly empty, after
        /// RemoveBuff takes the last instance out.
        /// </summary>
        Buffs Buffs = new Buffs();

        /// <summary>
        /// 拥有的所有buff类型    为了加快查找速度      缓存    用来快速的判断该角色是否拥有某种buff类型
        /// </summary>
        public List<cfg.Game.BuffType> HasBuffTypes = new List<cfg.Game.BuffType>();

        /// <summary>
        /// Returns the live list itself, so changing it changes the store; null when no list exists
        /// for the id.
        /// </summary>
        public List<FightBuff> GetBuffList(int pBuffId)
        {
            if (Buffs.ContainsKey(pBuffId))
            {
                return Buffs[pBuffId];
            }
            return null;
        }

        /// <summary>
        /// Same lookup as GetBuffList but reports presence through the return value; Attach uses it
        /// to decide whether to create the list.
        /// </summary>
        public bool TryGetBuffList(int pBuffId, out List<FightBuff> pBuffList)
        {
            if (Buffs.ContainsKey(pBuffId))
            {
                pBuffList = Buffs[pBuffId];
                return true;
            }
            pBuffList = null;
            return false;
        }

        //获取除该ID外的所有buff集合
        public List<FightBuff> GetBuffListNon(int pBuffId)
        {
            // A HashSet collects the results so an instance is returned once, and the order of the
            // returned list is not guaranteed.
            var buffList = new HashSet<FightBuff>();
            var keys = Buffs.Keys.ToList();
            for (int i = 0; i < keys.Count; i++)
            {
                if (keys[i] == pBuffId) continue;

                foreach (var value in Buffs[keys[i]])
                {
                    buffList.Add(value);
                }

            }

            return buffList.ToList();
        }

        /// <summary>
        /// Appends matches to arrs when one is passed, so a caller can gather into an existing
        /// list; otherwise a new list is made. It runs over the ForEach snapshot, so filter may
        /// change the store.
        /// </summary>
        public List<FightBuff> GetBuffListByFilter(Func<FightBuff, bool> filter,List<FightBuff> arrs=null)
        {
            if (arrs == null)
            {
                arrs = new List<FightBuff>();
            }
            ForEach(buff =>{
                if (filter.Invoke(buff))
                {
                    arrs.Add(buff);
                }
            });
            return arrs;
        }

        /// <summary>
        /// Returns every buff whose configured type is in pType; the HashSet drops duplicates, and
        /// an empty pType gives an empty list.
        /// </summary>
        public List<FightBuff> GetBuffListByTypes(List<BuffType> pType)
        {
            var tResult = new HashSet<FightBuff>();
            ForEach(buff=> {
                if (pType.Contains(buff.BuffConf.BuffType))
                {
                    tResult.Add(buff);
                }
            });
            return tResult.ToList();
        }

        /// <summary>
        /// Returns one buff, the first in ForEach order whose type equals pType, or null; the find
        /// flag makes later matches ignored although every buff is still visited.
        /// </summary>
        public FightBuff GetBuffListByType(BuffType pType)
        {
            FightBuff buf=null;
            bool find=false;
            ForEach(buff =>{
                if (!find && buff.BuffConf.BuffType == pType)
                {
                    buf = buff;
                    find = true;
                }
            });
            return buf;
        }

        /// <summary>
        /// Returns the tip type and the resulting stack count, e.g. (Success, 3). randVal feeds the
        /// chance roll, numVal is the number of stacks to add, round is the duration given to the
        /// buff and param goes to Activate. When shift is true the dependency, hit and immunity
        /// gates are skipped.
        /// </summary>
        public (EffectTipsType,int) Attach(FightAfterSkill pSkill, int id, int randVal,int numVal,int round,float param=0,bool shift=false)
        {
            // A failed chance roll ends the attach before the config is read, and the owner is
            // sent a resist tip.
            if (!FightArgu.Exec_Pr(pSkill, randVal))return SendLog(EffectTipsType.Resist,0);
            var buffConf = OwnerRole.FightBase.GetSkillConfig(id, 1) as SkillBuffData;
            // A missing or non-buff config returns Resist without calling SendLog, so no tip is
            // sent in this case.
            if (buffConf == null) return(EffectTipsType.Resist,0);

            // Gate order: rely/coexist rules first, then the hit roll (skipped for effect skills),
            // then immunity, where Effect kinds 1, 0 and 2 are checked against the matching
            // immunity type.
            if (!shift)
            {
                if (!CheckTargetBuffs(pSkill, buffConf)) return SendLog(EffectTipsType.Resist, 0);
                // CheckAddEffect draws a random number from the fight, so it is only drawn when
                // the rely/coexist check has passed.
                if (!pSkill.EffectSkill && !CheckAddEffect(pSkill,buffConf)) return SendLog(EffectTipsType.Fail,0);
                if (buffConf.Effect == 1 && HasBuffTypes.Contains(BuffType.Controlbuffimmunity)) return SendLog(EffectTipsType.Repeat, 0);//控制类免疫
                if (buffConf.Effect == 0 && HasBuffTypes.Contains(BuffType.Buffimmunity)) return SendLog(EffectTipsType.ImmunityBuff,0);
                if (buffConf.Effect == 2 && HasBuffTypes.Contains(BuffType.Debuffimmunity)) return SendLog(EffectTipsType.ImmunityDebuff,0);

            }

            // The list for a new id is created and stored before the stack-or-create choice, so
            // the new buff below lands in it.
            if (!TryGetBuffList(id, out List<FightBuff> buffList))
            {
                buffList = new List<FightBuff>();
                Buffs.Add(id, buffList);
            }
            int tNum = 0;
            // Stacking applies only when SameID is false and an instance already exists; otherwise
            // every attach creates another instance under the same id.
            if (!buffConf.SameID && buffList.Count > 0)
            {                
                // The cap is at least 1 even when OverlayTimes is 0. Example: OverlayTimes 3, a
                // buff at 2 stacks, numVal 2 gives 4, clamped to 3, and its round counter is reset
                // to round.
                var maxNum = Math.Max(buffConf.OverlayTimes,1);
                foreach (var item in buffList)
                {                    
                    item.OverlapNum += numVal;
                    if (item.OverlapNum > maxNum) { item.OverlapNum = maxNum; }
                    // With several instances in the list, the returned count is that of the last
                    // one processed.
                    tNum = item.OverlapNum;
                    item.Round = round;
                    item.Activate(param); //叠加时触发一次
                    if (!string.IsNullOrEmpty(buffConf.BuffIcon))
                    {
                        var cmd = new ComMondifyBuff();
                        cmd.to = OwnerRole.Data.Rid;
                        cmd.gid = item.GId;
                        cmd.buffId = id;
                        cmd.overlapNum = item.OverlapNum;
                        // FightShieldBuff sends the same operate value 2 when its value changes;
                        // newly created buffs use BuffOpretaType.Add instead.
                        cmd.operate = 2;
                        if (item is FightShieldBuff)
                            cmd.param = (item as FightShieldBuff).ShieldValue.Value;
                        OwnerRole.FightBase.SendCmd(cmd);
                    }
                }
            }
            else
            {
                // Fields are filled before Init and Activate because the OnActivate overrides read
                // BuffConf, OwnerRole and FromRole.
                var newBuff = CreateBuff(buffConf.BuffType);
                newBuff.Round = round;
                newBuff.BufParNum = buffConf.BufParNum;
                newBuff.BuffConf = buffConf;
                // The starting count is numVal limited by OverlayTimes, e.g. numVal 2 with
                // OverlayTimes 5 gives 2.
                newBuff.OverlapNum = Math.Min(buffConf.OverlayTimes, numVal);
                newBuff.AfterSkillId = pSkill.AfterSkillConf.Id;
                newBuff.FromRole = pSkill.OwnerRole;
                newBuff.OwnerRole = OwnerRole;
                tNum = newBuff.OverlapNum;
                // The buff is put in the list before Init and Activate, so it is already visible
                // in the store while they run.
                buffList.Add(newBuff);  
                newBuff.Init();
                newBuff.Activate(param);
                
                if (!string.IsNullOrEmpty(buffConf.BuffIcon))
                {
                    var cmd = new ComMondifyBuff();
                    cmd.to = OwnerRole.Data.Rid;
                    cmd.gid = newBuff.GId;
                    cmd.buffId = id;
                    cmd.overlapNum = newBuff.OverlapNum;
                    cmd.operate = (int)BuffOpretaType.Add;
                    if (newBuff is FightShieldBuff)
                        cmd.param = (newBuff as FightShieldBuff).ShieldValue.Value;
                    OwnerRole.FightBase.SendCmd(cmd);
                }
                // One type entry is added per created instance and none on stacking, so
                // RemoveBuff's single removal keeps the type listed while other instances of it
                // remain.
                HasBuffTypes.Add(buffConf.BuffType);
                // Buffs touching HP or max HP push the owner's new health to the client with the
                // damage number hidden.
                if (newBuff.NeedHpSync())
                {
                    var cmd = new ComModifyHealth();
                    cmd.to = OwnerRole.Data.Rid;
                    cmd.nhp = OwnerRole.CurrentHealth.Value;
                    cmd.mhp = OwnerRole.CurrentHealth.MaxValue;
                    cmd.hideDmg = true;
                    OwnerRole.FightBase.SendCmd(cmd);
                }
            }
            // Only the tip type is sent; the count goes back to the caller.
            return SendLog(EffectTipsType.Success, tNum, id);
        }
        /// <summary>
        /// Sends a tip of the given type to the owner and echoes type and count back, so Attach can
        /// return through one call; Id is not put into the command.
        /// </summary>
        public (EffectTipsType, int) SendLog(EffectTipsType type, int overlapNum,int Id=0)
        {
            var cmd = new ComEffectTips();
            cmd.type = type;
            cmd.to = OwnerRole.Data.Rid;
            OwnerRole.FightBase.SendCmd(cmd);
            return (type, overlapNum);
        }

        /// <summary>
        /// 检测该buff是否可以添加
        /// </summary>
        /// <param name="skill">skill 增加buff的技能类型</param>
        /// <param name="buffConf">buff的配置</param>
        /// <returns></returns>
        public bool CheckTargetBuffs(FightAfterSkill skill, SkillBuffData buffConf)
        {  
            //依赖判断
            foreach (var id in buffConf.RelyCheckArgu)
            {
                // Every type in RelyCheckArgu must already be present; an empty list passes.
                if (!HasBuffTypes.Contains(id)) return false;
            }
            //共存判断
            foreach (var id in buffConf.CoexistCheckArgu)
            {
                // Any type in CoexistCheckArgu being present blocks the buff.
                if (HasBuffTypes.Contains(id)) return false;
            }
            return true;
        }

        /// <summary>
        /// Configs without AddEffect always pass. Otherwise the chance, on a 1000 scale, is the
        /// attacker's effect hit plus the skill's hit bonus minus the owner's effect resist.
        /// </summary>
        public bool CheckAddEffect(FightAfterSkill skill, SkillBuffData buffConf)
        {
            var sourceRole = skill.OwnerRole;
            if (!buffConf.AddEffect) return true;
            float addRate = (sourceRole.Data.EffectHit.Fixed + FightDps.GetRoleSkillHitAdd(skill).Fixed - OwnerRole.Data.EfectResist.Fixed).Scalar;
            if (addRate < 200) addRate = 200;  //被抵抗时最低保留20%的命中几率
            // Example: hit 500, bonus 100 and resist 700 give -100, raised to 200, so the buff
            // lands when the roll is 200 or below.
            return addRate >= OwnerRole.FightBase.Rand(1, 1000);
        }

        /// <summary>
        /// 删除BUFF
        /// </summary>
        /// <param name="pBuff"></param>
        public void RemoveBuff(FightBuff pBuff)
        {
            // Searches every id, removes the instance from the first list holding it and drops one
            // matching entry from HasBuffTypes; an instance not found changes nothing, and an
            // emptied list stays under its key.
            var keys = Buffs.Keys.ToList();
            for (int i = 0; i < keys.Count; i++)
            {
                var tBuffList = Buffs[keys[i]];
                if (tBuffList.Contains(pBuff))
                {
                    tBuffList.Remove(pBuff);
                    HasBuffTypes.Remove(pBuff.BuffConf.BuffType);
                    return;
                }
            }
        }


        /// <summary>
        /// Maps the configured BuffType to the class that implements it. For the property classes
        /// the first argument is the attribute to change, and the second is a flag they invert when
        /// applying and pass unchanged when restoring. Types without a case get a plain FightBuff,
        /// as do several listed ones.
        /// </summary>
        private FightBuff CreateBuff(BuffType pType)
        {
            switch (pType)
            {
                case BuffType.HealthMaximumIncreased:        return new FightProPercentBuff((int)AttributeType.AtkBuffPro,false);                
                case BuffType.Resolveenhancement:            return new FightProPercentBuff((int)AttributeType.DefBuffPro, false);
                case BuffType.EnhancedSpellcasting:          return new FightProPercentBuff((int)AttributeType.SpeedBuffPro, false);
                case BuffType.CriticalEnhancement:           return new FightProPercentBuff((int)AttributeType.CriticalBuff,false);
                case BuffType.MaximumHealthDecreased:        return new FightProPercentBuff((int)AttributeType.AtkBuffPro, true);                
                case BuffType.ResolveReduction:              return new FightProPercentBuff((int)AttributeType.DefBuffPro, true);
                case BuffType.ReduceSpellcasting:            return new FightProPercentBuff((int)AttributeType.SpeedBuffPro, true);
                case BuffType.CriticalWeaken:                return new FightProPercentBuff((int)AttributeType.CriticalBuff, true);
                case BuffType.CriticalOffset:                return new FightProPercentBuff((int)AttributeType.DamAdd,false);

                case BuffType.StateFollowUpDamage:           return new FightBuff();
                case BuffType.coerce:                        return new FightBuff();
                case BuffType.Poison:                        return new FightBuff();
                case BuffType.ExtraDamage:                   return new FightBuff();
                case BuffType.IgnoreFirstDamage:             return new FightBuff();

                case BuffType.Shield:                        return new FightShieldBuff();
                case BuffType.Realm:                         return new FightBuff();
                case BuffType.DamageReductionProbabilityBuff:return new FightProPercentBuff((int)AttributeType.DamRe, true);
                case (BuffType)24:                           return new FightProPercentBuff((int)AttributeType.CurrMaxHpPro, false);
                case BuffType.EquipEffectEnhancement:        return new FightProPercentBuff((int)AttributeType.EffectiveHitBuff,false);
                case BuffType.EquipEffectDecrease:           return new FightProPercentBuff((int)AttributeType.EffectiveHitBuff,true);
                case BuffType.SkillDamageIncrease:           return new FightProPercentBuff((int)AttributeType.EfectResistBuff, false);
                case BuffType.SkillDamageReduction:          return new FightProPercentBuff((int)AttributeType.EfectResistBuff, true);
                case (BuffType)30:                           return new FightProPercentBuff((int)AttributeType.CauseDam, false);

                case (BuffType)31:                           return new FightPoisonBuff();
                case (BuffType)38:                           return new FightSleepBuff();

                case (BuffType)40: return new FightProBuff((int)AttributeType.CurrMaxHpAppend, true);
                case (BuffType)41: return new FightDynamicProPercentBuff((int)AttributeType.CauseDam, false);
                case (BuffType)42: return new FightMathBuff();
                case (BuffType)62: return new FightProPercentBuff((int)AttributeType.SuckBlood, false);

                case BuffType.ModifyBuffDuration: return new FightModifyBuffDurationBuff();
                case (BuffType)45: return new FightMultiProPercentBuff(new List<PropertyArgu>
                {
                    new PropertyArgu { ProType=(int)AttributeType.AtkPro, QuaType = false },
                    new PropertyArgu { ProType=(int)AttributeType.DamRe, QuaType = false },
                });
                case (BuffType)46: return new FightMultiProPercentBuff(new List<PropertyArgu>
                {
                    new PropertyArgu { ProType=(int)AttributeType.DefPro, QuaType = false },
                    new PropertyArgu { ProType=(int)AttributeType.EfectResistBuff, QuaType = false },
                });
                case (BuffType)48: return new FightRecoveryBuff();
                case (BuffType)49: return new FightGainNumAddDmgBuff();
                case (BuffType)50: return new FightProPercentBuff((int)AttributeType.IntuitionCauseDam, false);
                case (BuffType)51: return new FightProPercentBuff((int)AttributeType.SincereCauseDam, false);
                case (BuffType)52: return new FightProPercentBuff((int)AttributeType.EmpathyCauseDam, false);
                case (BuffType)53: return new FightProPercentBuff((int)AttributeType.DutyCauseDam, false);
                case (BuffType)54: return new FightProPercentBuff((int)AttributeType.IntuitionDamRe, false);
                case (BuffType)55: return new FightProPercentBuff((int)AttributeType.SincereDamRe, false);
                case (BuffType)56: return new FightProPercentBuff((int)AttributeType.EmpathyDamRe, false);
                case (BuffType)57: return new FightProPercentBuff((int)AttributeType.DutyDamRe, false);
                case (BuffType)58: return new FightProPercentBuff((int)AttributeType.TargetLostHpCritDam, false);
                case (BuffType)59: return new FightProPercentBuff((int)AttributeType.TargetCurrentHpCritDam, false);
                case (BuffType)60: return new FightProBuff((int)AttributeType.ExtraDmg, false);
                case (BuffType)61: return new FightProPercentBuff((int)AttributeType.BeatBackCauseDam, false);
                case (BuffType)63: return new FightProPercentBuff((int)AttributeType.RebirthHpAdd, false);
                case (BuffType)64: return new FightProPercentBuff((int)AttributeType.RebirthOperateAdd, false);
                case (BuffType)65: return new FightProPercentBuff((int)AttributeType.CritDamRe, false);
                case (BuffType)66: return new FightProPercentBuff((int)AttributeType.Skill1TreAdd, false);
                case (BuffType)67: return new FightProPercentBuff((int)AttributeType.Skill2TreAdd, false);
                case (BuffType)68: return new FightProPercentBuff((int)AttributeType.Skill3TreAdd, false);
                case (BuffType)69: return new FightProPercentBuff((int)AttributeType.Skill4TreAdd, false);
                case (BuffType)70: return new FightProPercentBuff((int)AttributeType.Skill1CritCauseDam, false);
                case (BuffType)71: return new FightProPercentBuff((int)AttributeType.Skill2CritCauseDam, false);
                case (BuffType)72: return new FightProPercentBuff((int)AttributeType.Skill3CritCauseDam, false);
                case (BuffType)73: return new FightProPercentBuff((int)AttributeType.Skill4CritCauseDam, false);
                case (BuffType)74: return new FightProPercentBuff((int)AttributeType.Skill1HitAdd, false);
                case (BuffType)75: return new FightProPercentBuff((int)AttributeType.Skill2HitAdd, false);
                case (BuffType)76: return new FightProPercentBuff((int)AttributeType.Skill3HitAdd, false);
                case (BuffType)77: return new FightProPercentBuff((int)AttributeType.Skill4HitAdd, false);

                //专门处理特殊情况
                case (BuffType)78: return new FightLoseHpProBuff((int)AttributeType.AtkAppend, false);
                case (BuffType)79: return new FightLoseHpProBuff((int)AttributeType.DefAppend, false);
                case (BuffType)80: return new FightLoseHpProBuff((int)AttributeType.SpeedAppend, false);
                case (BuffType)81: return new FightLoseHpProBuff((int)AttributeType.CriticalBuff, false);
                case (BuffType)82: return new FightLoseHpProBuff((int)AttributeType.CriticalPowerBuff, false);
                case (BuffType)83: return new FightLoseHpProBuff((int)AttributeType.EffectiveHitBuff, false);
                case (BuffType)84: return new FightLoseHpProBuff((int)AttributeType.EfectResistBuff, false);
                case (BuffType)85: return new FightProModifyExtraDmgBuff((int)PropertyType.Atk, false);
                case (BuffType)86: return new FightProModifyExtraDmgBuff((int)PropertyType.Def, false);
                case (BuffType)87: return new FightProModifyExtraDmgBuff((int)PropertyType.CurrMaxHp, false);
                case (BuffType)88: return new FightProModifyExtraDmgBuff((int)PropertyType.Speed, false);

                case (BuffType)89: return new FightSingleDmgLimitBuff();
                case (BuffType)91: return new FightLoseHpProBuff((int)AttributeType.CauseDam, false);
                case (BuffType)92: return new FightProPercentBuff((int)AttributeType.TargetLostHpCauseDam, false);
                case (BuffType)93: return new FightDynamicProPercentBuff((int)AttributeType.CauseDamAdd, false);
                case BuffType.CalcChainTagetDamage: return new FightChainBuff();
                case (BuffType)95: return new FightProBuff((int)AttributeType.SpeedBuff, true);
                case (BuffType)96: return new FightHorusEyeBuff();
                case (BuffType)97: return new FightLifeDeathBookBuff();
                case (BuffType)98: return new FightBuffCountAddDmgBuff();
                //hero004
                case (BuffType)99: return new FightOnCritAddDmgBuff();
                case (BuffType)100: return new FightPoisonAddDmgBuff();
                case (BuffType)101: return new FightHuntBuff();
                case (BuffType)102: return new FightNightingaleKissBuff();
                case (BuffType)103: return new FightProBuff((int)AttributeType.SpeedBuff, false);
                case (BuffType)104: return new FightFinalDmgDownBuff();
                case (BuffType)105: return new FightTigerRoarBuff();
                default: return new FightBuff();
            }
        }

        /// <summary>
        /// Appends every buff to the caller's list without clearing it first.
        /// </summary>
        public void GetBuffList(ref List<FightBuff> list)
        {
            foreach (var pair in Buffs)
            {
                list.AddRange(pair.Value);
            }
        }

        /// <summary>
        /// Copies all buffs into a new list before calling action, so the action may attach or
        /// remove buffs without breaking enumeration of the dictionary or its lists.
        /// </summary>
        public void ForEach(Action<FightBuff> action)
        {
            var tResult = new List<FightBuff>();
            foreach (var pair in Buffs)
            {
                tResult.AddRange(pair.Value);
            }
            foreach (var item in tResult)
            {
                action.Invoke(item);
            }
        }

        /// <summary>
        /// Stops at the first buff judge accepts. It walks the live collections, so judge must not
        /// add or remove buffs.
        /// </summary>
        public bool HasBuff(Func<FightBuff, bool> judge)
        {
            foreach (var pair in Buffs)
            {
                var buffList = pair.Value;
                foreach (var buff in buffList)
                {
                    if (judge.Invoke(buff))
                    {
                        return true;
                    }
                }
            }
            return false;
        }


        /// <summary>
        /// 清空buff
        /// </summary>
        public void Clear()
        {
            // Both collections are emptied together so type checks agree with stored buffs; no
            // buff is restored or ended here.
            Buffs.Clear();
            HasBuffTypes.Clear();
        }
    }
}
