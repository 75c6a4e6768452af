/*
 * Turns one triggered after-skill into damage or healing numbers for one target. GetFightDamage
 * and GetFightCure choose a handler from the effect type, and the handler fills a DpsData or
 * TreData with a base amount taken from configured attribute groups, a source skill's effect value
 * or the target's health. Damage handlers then run a shared pipeline whose steps vary by type: the
 * hit-type roll in Exec_Race, additive modifiers from CalculateDmgAdd, the attacker's buff hooks
 * and then the target's, the defence formula in DmgFormulas, the OnCalcDmgEffect event, the
 * target's receive-damage hooks and, for some types, life steal. Healing takes a shorter path
 * through CalculateTreAdd, the healer's and target's buff hooks and TreFormulas. Rates are mostly
 * per mille (1000 = 100%), though some handlers divide attribute terms by 10000; the revision
 * functions at the end are looked up by numeric code and adjust the add, coefficient and
 * ignore-defence fields the formulas read.
 */
using System;
using cfg.Game;
using System.Collections.Generic;

namespace HotUpdateScripts
{
    /// <summary>
    /// Every member is static, and the only field is the RestrainList lookup table.
    /// </summary>
    internal class FightDps
    {
        /// <summary>
        /// 检查护盾
        /// </summary>
        /// <param name="target"></param>
        /// <returns></returns>
        public static bool PreDamageCheck(FightRole target)
        {
            // A BuffShield anywhere in the target's buff set blocks the hit outright, before any
            // handler, buff hook, roll or event runs.
            if (target.Data.BuffStore.HasBuffTypes.Contains(BuffType.BuffShield))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// 计算战斗伤害
        /// </summary>
        /// <param name="pSkill"></param>
        /// <param name="pTarget"></param>
        /// <returns></returns>
        public static DpsData GetFightDamage(FightAfterSkill pSkill, FightRole pTarget, int effectNum = 0)
        {

            if (PreDamageCheck(pTarget))
            {
                // The shielded result is a default DpsData with no attacker or target filled in,
                // so no life steal or receive hook follows.
                return new DpsData();
            }
            // effectNum only reaches the NumberDmg handler; with its default of 0 that handler's
            // base damage is 0.
            switch (pSkill.AfterSkillConf.Type)
            {

                case SkillEffectType.SkillDamage:
                    return Exec_Dmg(pSkill, pTarget);
                case SkillEffectType.FatalDamage:
                    return Exec_RealityDmg(pSkill, pTarget);
                case SkillEffectType.MaxDamage:
                    return Exec_MaxDmg(pSkill, pTarget);

                case SkillEffectType.HpDmg:
                    return Exec_FrontDmg_1(pSkill, pTarget);
                case SkillEffectType.HpDddDmg:
                    return Exec_FrontDmg_2(pSkill, pTarget);
                case SkillEffectType.HpMpPerDmg:
                    return Exec_FrontDmg_3(pSkill, pTarget);
                case SkillEffectType.Formula_2:
                    return Exec_ExtraDmg_1(pSkill, pTarget);
                case SkillEffectType.Formula_3:
                    return Exec_ExtraDmg_2(pSkill, pTarget);
                case SkillEffectType.Formula_4:
                    return Exec_ExtraDmg_3(pSkill, pTarget);
                case SkillEffectType.Formula_5:
                    return Exec_ExtraDmg_4(pSkill, pTarget);

                case SkillEffectType.NumberDmg:
                    return Exec_BuffDmg(pSkill, pTarget, effectNum);
            }
            // An effect type with no handler yields null, which differs from the empty DpsData
            // returned for a shielded target.
            return null;
        }

        private static DpsData Exec_FrontDmg_1(FightAfterSkill pSkill, FightRole target)
        {
            var dps = new DpsData();
            dps.from = pSkill.OwnerRole;
            dps.to = target;
            dps.skillLog = pSkill;

            // Argu[0] is a per-mille share of the source skill's EffectValue: EffectValue 2000
            // with Argu[0] 1500 gives 2000 * 1.5 = 3000.
            int PerCent = pSkill.AfterSkillConf.Argu[0];
            // The skill found by SourceSkillId must be a FightEffectSkill; otherwise the as cast
            // yields null and reading EffectValue throws.
            var skill = pSkill.OwnerRole.GetAfterAtk(pSkill.SourceSkillId) as FightEffectSkill;
            var baseValue = skill.EffectValue;
            dps.baseDmg = baseValue * (PerCent / 1000f);

            // dmgType 1 makes DmgFormulas reset coef to 1, set the ignore-defence base to 1000 and
            // skip the dmgAdd multiplier. No Exec_Race roll is made here, so modifyType keeps its
            // default and no crit or 30% adjustment applies.
            dps.dmgType = 1;

            // The attacker's buffs see the record before the target's, and both run before
            // DmgFormulas fixes dmg.
            Exec_AttackDmgBuff(dps);
            Exec_BeHitDmgBuff(dps);

            DmgFormulas(dps);

            // The event carries the two roles, the after-skill id and the skill, not the DpsData;
            // it fires once damage is final and before the receive hooks.
            target.FightBase.Eventer.OnCalcDmgEffect.Emit(pSkill.OwnerRole, target, pSkill.AfterSkillConf.Id, pSkill);

            // Receive-damage hooks run last, on the finished finalDmg.
            Exec_BeHitReceiveDmgBuff(dps);

            return dps;
        }
        private static DpsData Exec_FrontDmg_2(FightAfterSkill pSkill, FightRole target)
        {
            var dps = new DpsData();
            dps.from = pSkill.OwnerRole;
            dps.to = target;
            dps.skillLog = pSkill;
            List<int> skillArgs = pSkill.AfterSkillConf.Argu;

            // Argu is read in triples of owner flag, attribute id and rate; a length that is not a
            // multiple of three reads past the end and the List indexer throws
            // ArgumentOutOfRangeException.
            for (int i = 0; i < skillArgs.Count;)
            {
                int param = skillArgs[i++];
                int proType = skillArgs[i++];
                int proValue = skillArgs[i];
                // A flag of 1 reads the attribute from the caster; any other value reads it from
                // the target.
                FightRole target2 = param == 1 ? pSkill.OwnerRole : target;

                // An attribute FightProperty cannot resolve adds nothing and is skipped without
                // logging.
                if (!FightProperty.TryGetValue(target2, proType, out float value)) { }
                else
                {
                    FightDebug.Log($"属性={proType} 值={value} proValue= {proValue}");
                    // This type divides by 10000 rather than 1000: attribute 2000 at rate 1500
                    // adds 2000 * 1500 / 10000 = 300.
                    dps.baseDmg += value * proValue / 10000.0f;
                }
                // Steps past the rate so i lands on the next triple's flag.
                i++;
            }

            dps.dmgType = 1;

            Exec_AttackDmgBuff(dps);
            Exec_BeHitDmgBuff(dps);

            DmgFormulas(dps);

            target.FightBase.Eventer.OnCalcDmgEffect.Emit(pSkill.OwnerRole, target, pSkill.AfterSkillConf.Id, pSkill);

            Exec_BeHitReceiveDmgBuff(dps);

            return dps;
        }
        private static DpsData Exec_FrontDmg_3(FightAfterSkill pSkill, FightRole target)
        {
            var dps = new DpsData();
            dps.from = pSkill.OwnerRole;
            dps.to = target;
            dps.skillLog = pSkill;
            List<int> skillArgs = pSkill.AfterSkillConf.Argu;

            // Entries come in groups of four here: owner flag, first attribute, second attribute,
            // rate; both attributes are read from the same role.
            for (int i = 0; i < skillArgs.Count;)
            {
                int param = skillArgs[i++];
                int proType = skillArgs[i++];
                int proType2 = skillArgs[i++];
                int proValue = skillArgs[i];
                FightRole target2 = param == 1 ? pSkill.OwnerRole : target;

                // Both attributes must resolve; if either is missing the group adds nothing.
                if (!FightProperty.TryGetValue(target2, proType2, out float value2)) { }
                else
                {
                    if (!FightProperty.TryGetValue(target2, proType, out float value)) { }
                    else
                    {
                        FightDebug.Log($"属性={proType2} 值={value2} proValue= {proValue}");
                        // The two values are multiplied: 100 and 5000 at rate 200 add 100 * 5000 *
                        // 200 / 10000 = 10000.
                        dps.baseDmg += value * value2 * proValue / 10000.0f;
                    }
                }
                // Steps past the rate to the next group of four.
                i++;
            }

            dps.dmgType = 1;

            Exec_AttackDmgBuff(dps);
            Exec_BeHitDmgBuff(dps);

            DmgFormulas(dps);

            target.FightBase.Eventer.OnCalcDmgEffect.Emit(pSkill.OwnerRole, target, pSkill.AfterSkillConf.Id, pSkill);

            Exec_BeHitReceiveDmgBuff(dps);

            return dps;
        }

        private static DpsData Exec_ExtraDmg_1(FightAfterSkill pSkill, FightRole target)
        {
            var dps = new DpsData();
            dps.from = pSkill.OwnerRole;
            dps.to = target;
            dps.skillLog = pSkill;

            int PerCent = pSkill.AfterSkillConf.Argu[0];
            var skill = pSkill.OwnerRole.GetAfterAtk(pSkill.SourceSkillId) as FightEffectSkill;
            var baseValue = skill.EffectValue;
            // Same per-mille share of the source skill's EffectValue as Exec_FrontDmg_1.
            dps.baseDmg = baseValue * (PerCent / 1000f);

            // 附加伤害值
            dps.baseDmg += pSkill.OwnerRole.Data.ExtraDmg.Value;

            // The caster's flat ExtraDmg is added before the defence formula, so it is reduced by
            // defence and multipliers like the rest of baseDmg. Unlike the Front types this one
            // rolls a hit type and leaves dmgType unset, so DmgFormulas applies dmgAdd, though
            // CalculateDmgAdd is not called here.
            Exec_Race(pSkill, target, dps);

            Exec_AttackDmgBuff(dps);
            Exec_BeHitDmgBuff(dps);

            DmgFormulas(dps);

            target.FightBase.Eventer.OnCalcDmgEffect.Emit(pSkill.OwnerRole, target, pSkill.AfterSkillConf.Id, pSkill);

            Exec_BeHitReceiveDmgBuff(dps);

            return dps;
        }
        private static DpsData Exec_ExtraDmg_2(FightAfterSkill pSkill, FightRole target)
        {
            var dps = new DpsData();
            dps.from = pSkill.OwnerRole;
            dps.to = target;
            dps.skillLog = pSkill;
            List<int> skillArgs = pSkill.AfterSkillConf.Argu;

            // Same triples and 10000 scale as Exec_FrontDmg_2; what differs is the flat ExtraDmg,
            // the hit roll and dmgType being left unset.
            for (int i = 0; i < skillArgs.Count;)
            {
                int param = skillArgs[i++];
                int proType = skillArgs[i++];
                int proValue = skillArgs[i];
                FightRole target2 = param == 1 ? pSkill.OwnerRole : target;

                if (!FightProperty.TryGetValue(target2, proType, out float value)) { }
                else
                {
                    FightDebug.Log($"属性={proType} 值={value} proValue= {proValue}");
                    dps.baseDmg += value * proValue / 10000.0f;
                }
                i++;
            }
            // 附加伤害值
            dps.baseDmg += pSkill.OwnerRole.Data.ExtraDmg.Value;

            Exec_Race(pSkill, target, dps);

            Exec_AttackDmgBuff(dps);
            Exec_BeHitDmgBuff(dps);

            DmgFormulas(dps);

            target.FightBase.Eventer.OnCalcDmgEffect.Emit(pSkill.OwnerRole, target, pSkill.AfterSkillConf.Id, pSkill);

            Exec_BeHitReceiveDmgBuff(dps);

            return dps;
        }
        private static DpsData Exec_ExtraDmg_3(FightAfterSkill pSkill, FightRole target)
        {
            var dps = new DpsData();
            dps.from = pSkill.OwnerRole;
            dps.to = target;
            dps.skillLog = pSkill;
            List<int> skillArgs = pSkill.AfterSkillConf.Argu;

            // Groups of four as in Exec_FrontDmg_3, followed by the flat ExtraDmg and the hit
            // roll.
            for (int i = 0; i < skillArgs.Count;)
            {
                int param = skillArgs[i++];
                int proType = skillArgs[i++];
                int proType2 = skillArgs[i++];
                int proValue = skillArgs[i];
                FightRole target2 = param == 1 ? pSkill.OwnerRole : target;

                if (!FightProperty.TryGetValue(target2, proType2, out float value2)) { }
                else
                {
                    if (!FightProperty.TryGetValue(target2, proType, out float value)) { }
                    else
                    {
                        FightDebug.Log($"属性={proType2} 值={value2} proValue= {proValue}");
                        dps.baseDmg += value * value2 * proValue / 10000.0f;
                    }
                }
                i++;
            }

            // 附加伤害值
            dps.baseDmg += pSkill.OwnerRole.Data.ExtraDmg.Value;

            Exec_Race(pSkill, target, dps);

            Exec_AttackDmgBuff(dps);
            Exec_BeHitDmgBuff(dps);

            DmgFormulas(dps);

            target.FightBase.Eventer.OnCalcDmgEffect.Emit(pSkill.OwnerRole, target, pSkill.AfterSkillConf.Id, pSkill);

            Exec_BeHitReceiveDmgBuff(dps);

            return dps;
        }
        private static DpsData Exec_ExtraDmg_4(FightAfterSkill pSkill, FightRole target)
        {
            var dps = new DpsData();
            dps.from = pSkill.OwnerRole;
            dps.to = target;
            dps.skillLog = pSkill;

            List<int> skillArgs = pSkill.AfterSkillConf.Argu;

            // baseValue holds the damage cap, not damage: the first resolved product becomes
            // dps.MaxDmg and later ones add to baseDmg.
            float baseValue = 0f;
            for (int i = 0; i < skillArgs.Count;)
            {
                int param = skillArgs[i++];
                int proType = skillArgs[i++];
                int proValue = skillArgs[i];
                FightRole target2 = param == 1 ? pSkill.OwnerRole : target;

                if (!FightProperty.TryGetValue(target2, proType, out float value)) { }
                else
                {
                    FightDebug.Log($"属性={proType} 值={value} proValue= {proValue}");
                    // The test is on the value, not the position: if the first product is 0, the
                    // next one becomes the cap instead. Triples giving 4000 and then 1200 set a
                    // cap of 4000 and add 1200 to base.
                    if (baseValue == 0)
                    {
                        baseValue = value * proValue / 10000.0f;
                    }
                    else
                    {
                        dps.baseDmg += value * proValue / 10000.0f;
                    }
                }
                i++;
            }
            // DmgFormulas only clamps when MaxDmg is above 0, so with no resolved attribute there
            // is no cap.
            dps.MaxDmg = baseValue;
            // 附加伤害值
            dps.baseDmg += pSkill.OwnerRole.Data.ExtraDmg.Value;

            Exec_Race(pSkill, target, dps);

            Exec_AttackDmgBuff(dps);
            Exec_BeHitDmgBuff(dps);

            DmgFormulas(dps);

            target.FightBase.Eventer.OnCalcDmgEffect.Emit(pSkill.OwnerRole, target, pSkill.AfterSkillConf.Id, pSkill);

            Exec_BeHitReceiveDmgBuff(dps);

            return dps;
        }

        private static DpsData Exec_MaxDmg(FightAfterSkill pSkill, FightRole target)
        {
            var dps = new DpsData();
            dps.from = pSkill.OwnerRole;
            dps.to = target;
            dps.skillLog = pSkill;

            float baseValue = 0f;
            List<int> skillArgs = pSkill.AfterSkillConf.Argu;
            // Same cap-then-damage split as Exec_ExtraDmg_4, but at per-mille scale, and baseDmg
            // is assigned from the remaining terms rather than added to.
            float maxDmg = 0f;
            for (int i = 0; i < skillArgs.Count;)
            {
                int param = skillArgs[i++];
                int proType = skillArgs[i++];
                int proValue = skillArgs[i];
                FightRole target2 = param == 1 ? pSkill.OwnerRole : target;

                if (!FightProperty.TryGetValue(target2, proType, out float value)) { }
                else
                {
                    FightDebug.Log($"属性={proType} 值={value} proValue= {proValue}");
                    if (maxDmg == 0)
                    {
                        // Rate 500 on attribute 10000 gives a cap of 5000; a later rate 2000 on
                        // attribute 1000 gives base 2000, and the final damage can never exceed
                        // 5000.
                        maxDmg = value * proValue / 1000.0f;
                    }
                    else
                    {
                        // Every term after the cap is logged at error level together with the
                        // target's defence.
                        FightDebug.Error($"战斗属性={proType}值={value}=百分比{proValue}，敌方防御={target.Data.Def.Value}");
                        baseValue += value * proValue / 1000.0f;
                    }
                }
                i++;
            }
            dps.MaxDmg = maxDmg;
            dps.baseDmg = baseValue;

            Exec_Race(pSkill, target, dps);

            // Only this handler, Exec_Dmg and Exec_BuffDmg add the camp and cause/reduction
            // modifiers through CalculateDmgAdd.
            CalculateDmgAdd(pSkill, target, dps);

            Exec_AttackDmgBuff(dps);
            Exec_BeHitDmgBuff(dps);

            DmgFormulas(dps);

            target.FightBase.Eventer.OnCalcDmgEffect.Emit(pSkill.OwnerRole, target, pSkill.AfterSkillConf.Id, pSkill);

            // Receive hooks run before life steal, so the steal is computed from dps.dmg as it
            // stands after them, cap included.
            Exec_BeHitReceiveDmgBuff(dps);

            //吸血
            SuckBlood(pSkill.OwnerRole, dps.dmg, pSkill);

            return dps;
        }
        private static DpsData Exec_RealityDmg(FightAfterSkill pSkill, FightRole target)
        {
            var dps = new DpsData();
            dps.from = pSkill.OwnerRole;
            dps.to = target;
            dps.skillLog = pSkill;
            // dmgType 1 with no hit roll and no CalculateDmgAdd step; DmgFormulas describes how
            // that type treats defence and dmgAdd.
            dps.dmgType = 1;
            // The base is a per-mille share of the target's current Hp, worked in FixedPoint and
            // read from SkillArgs rather than AfterSkillConf.Argu: Hp 8000 with SkillArgs[0] 100
            // gives 800.
            dps.baseDmg = (target.CurrentHealth.Hp.Fixed * (FixedPoint)(pSkill.SkillArgs[0] / 1000f)).Scalar;
            Exec_AttackDmgBuff(dps);
            Exec_BeHitDmgBuff(dps);

            DmgFormulas(dps);

            target.FightBase.Eventer.OnCalcDmgEffect.Emit(pSkill.OwnerRole, target, pSkill.AfterSkillConf.Id, pSkill);

            Exec_BeHitReceiveDmgBuff(dps);

            return dps;
        }

        private static DpsData Exec_Dmg(FightAfterSkill pSkill, FightRole target)
        {
            var dps = new DpsData();
            dps.from = pSkill.OwnerRole;
            dps.to = target;
            dps.skillLog = pSkill;

            float baseValue = 0f;
            List<int> skillArgs = pSkill.AfterSkillConf.Argu;
            // Sums every resolved triple at per-mille scale: attack 3000 at rate 1200 plus defence
            // 1000 at rate 500 gives 3600 + 500 = 4100.
            for (int i = 0; i < skillArgs.Count;)
            {
                int param = skillArgs[i++];
                int proType = skillArgs[i++];
                int proValue = skillArgs[i];
                FightRole target2 = param == 1 ? pSkill.OwnerRole : target;

                if (!FightProperty.TryGetValue(target2, proType, out float value)) { }
                else
                {
                    FightDebug.Log($"属性={proType} 值={value} proValue= {proValue}");
                    baseValue += value * proValue / 1000.0f;
                }
                i++;
            }
            dps.baseDmg = baseValue;

            // Exec_Race sets modifyType and fires the hit-type event before CalculateDmgAdd and
            // the buff hooks, so those hooks already see the roll.
            Exec_Race(pSkill, target, dps);

            CalculateDmgAdd(pSkill, target, dps);

            Exec_AttackDmgBuff(dps);
            Exec_BeHitDmgBuff(dps);

            DmgFormulas(dps);

            target.FightBase.Eventer.OnCalcDmgEffect.Emit(pSkill.OwnerRole, target, pSkill.AfterSkillConf.Id, pSkill);

            Exec_BeHitReceiveDmgBuff(dps);

            //吸血
            SuckBlood(pSkill.OwnerRole, dps.dmg, pSkill);

            return dps;
        }
        /// <summary>
        /// 状态修正 造成伤害时 调用
        /// </summary>
        /// <param name="dps"></param>
        public static void Exec_AttackDmgBuff(DpsData dps)
        {
            // Runs OnAttackCheck on each buff of the attacking role, all acting on the same shared
            // record.
            dps.from.Data.BuffStore.ForEach((FightBuff item) =>
           {
               item.OnAttackCheck(dps);
           });
        }
        /// <summary>
        /// 受到伤害修正
        /// </summary>
        /// <param name="dps"></param>
        public static void Exec_BeHitDmgBuff(DpsData dps)
        {

            // OnBeHitCheck on each of the target's buffs; every damage handler calls this after
            // the attacker's pass and before DmgFormulas.
            dps.to.Data.BuffStore.ForEach((FightBuff item) =>
           {
               item.OnBeHitCheck(dps);
           });
        }

        public static void Exec_BeHitReceiveDmgBuff(DpsData dps)
        {
            // OnReceiveDamage on each of the target's buffs; every damage handler calls it after
            // DmgFormulas and the OnCalcDmgEffect event.
            dps.to.Data.BuffStore.ForEach((FightBuff item) =>
              {
                  item.OnReceiveDamage(dps);
              });
        }
        /// <summary>
        /// 检查无法治疗
        /// </summary>
        /// <param name="target"></param>
        /// <returns></returns>
        public static bool PreTreCheck(FightRole target)
        {
            // BuffStateNoCure blocks skill healing here and also the caster's own life steal in
            // SuckBlood.
            if (target.Data.BuffStore.HasBuffTypes.Contains(BuffType.BuffStateNoCure))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// 获取战斗治疗量
        /// </summary>
        /// <param name="pSkill"></param>
        /// <param name="pTarget"></param>
        /// <returns></returns>
        public static TreData GetFightCure(FightAfterSkill pSkill, FightRole pTarget)
        {
            // A target that cannot be healed gets an empty TreData; effect types not listed below
            // get null.
            if (PreTreCheck(pTarget))
            {
                return new TreData();
            }
            switch (pSkill.AfterSkillConf.Type)
            {
                // SkillCure and Conversion share the attribute-triple handler.
                case SkillEffectType.SkillCure:
                case SkillEffectType.Conversion:
                    return Exec_Tre(pSkill, pTarget);

                case SkillEffectType.Heal:
                    return Exec_DpsByTre(pSkill, pTarget);
            }
            return null;
        }

        private static TreData Exec_DpsByTre(FightAfterSkill pSkill, FightRole pTarget)
        {
            var dps = new TreData();
            dps.from = pSkill.OwnerRole;
            dps.to = pTarget;
            dps.skillLog = pSkill;
            var skill = pSkill.OwnerRole.GetAfterAtk(pSkill.SourceSkillId) as FightEffectSkill;
            var baseValue = skill.EffectValue;
            // Per-mille share of the source skill's EffectValue taken from SkillArgs[0]:
            // EffectValue 5000 with 200 gives 1000.
            dps.baseTre = baseValue * pSkill.SkillArgs[0] / 1000f;

            // Healing applies the additive bonuses before the buff hooks and then TreFormulas;
            // unlike damage it rolls nothing and fires no event.
            CalculateTreAdd(dps);

            Exec_AttackTreBuff(dps);
            Exec_BeHitTreBuff(dps);

            TreFormulas(dps);

            return dps;
        }
        private static TreData Exec_Tre(FightAfterSkill pSkill, FightRole pTarget)
        {
            var dps = new TreData();
            dps.from = pSkill.OwnerRole;
            dps.to = pTarget;
            dps.skillLog = pSkill;

            // The triples come from SkillArgs here, not AfterSkillConf.Argu as in the damage
            // handlers, and use per-mille scale.
            List<int> skillArgs = pSkill.SkillArgs;
            for (int i = 0; i < skillArgs.Count;)
            {
                int param = skillArgs[i++];
                int proType = skillArgs[i++];
                int proValue = skillArgs[i];
                FightRole target2 = param == 1 ? pSkill.OwnerRole : pTarget;

                if (!FightProperty.TryGetValue(target2, proType, out float value)) { }
                else
                    dps.baseTre += value * proValue / 1000.0f;
                i++;
            }
            CalculateTreAdd(dps);

            Exec_AttackTreBuff(dps);
            Exec_BeHitTreBuff(dps);

            TreFormulas(dps);

            return dps;
        }

        /// <summary>
        /// Fills the two healing accumulators that TreFormulas multiplies together.
        /// </summary>
        public static void CalculateTreAdd(TreData dps)
        {
            // The healer's TreAdd plus the slot bonus of the skill's main skill; a skillLog that
            // is not a FightAfterSkill becomes null and contributes 0.
            dps.treAdd.AddAppend(dps.from.Data.TreAdd.Value + GetRoleSkillTreAdd(dps.skillLog as FightAfterSkill).Value);
            // The receiving side is the target's BeTreAdd, kept in its own accumulator.
            dps.beTreAdd.AddAppend(dps.to.Data.BeTreAdd.Value);
        }
        /// <summary>
        /// 治疗公式
        /// </summary>
        /// <param name="dps"></param>
        public static void TreFormulas(TreData dps)
        {
            // Revisions run before the multiply, so any change they make to finalTreAdd counts.
            var skill = dps.skillLog as FightAfterSkill;
            if (skill != null)
            {
                skill.OnDpsRevisi(dps);
            }
            // 治疗量=基础治疗量*治疗量提升*受到治疗量提升*最终治疗量提升;
            dps.finalTre = dps.baseTre * (dps.treAdd.Value / 1000f) * (dps.beTreAdd.Value / 1000f);
            // Base 1000 with treAdd 1100, beTreAdd 1000 and finalTreAdd 1200 gives 1000 * 1.1 *
            // 1.0 * 1.2 = 1320.
            dps.finalTre *= dps.finalTreAdd.Value / 1000f;
        }
        /// <summary>
        /// 修正数值
        /// </summary>
        /// <param name="dps"></param>
        public static void Exec_AttackTreBuff(TreData dps)
        {
            // OnTreCheck on each of the healer's buffs, run before the target's OnBeTreCheck pass.
            dps.from.Data.BuffStore.ForEach((FightBuff buff) =>
            {
                buff.OnTreCheck(dps);
            });
        }
        /// <summary>
        /// 修正数值
        /// </summary>
        /// <param name="dps"></param>
        public static void Exec_BeHitTreBuff(TreData dps)
        {
            dps.to.Data.BuffStore.ForEach((FightBuff buff) =>
           {
               buff.OnBeTreCheck(dps);
           });
        }

        private static DpsData Exec_BuffDmg(FightAfterSkill pSkill, FightRole target, int EffectNum)
        {
            var dps = new DpsData();
            dps.from = pSkill.OwnerRole;
            dps.to = target;
            dps.skillLog = pSkill;

            List<int> skillArgs = pSkill.AfterSkillConf.Argu;

            for (int i = 0; i < skillArgs.Count;)
            {
                int param = skillArgs[i++];
                int proType = skillArgs[i++];
                int proValue = skillArgs[i];
                FightRole target2 = param == 1 ? pSkill.OwnerRole : target;

                if (!FightProperty.TryGetValue(target2, proType, out float value)) { }
                else
                {
                    FightDebug.Log($"属性={proType} 值={value} proValue= {proValue}");
                    // effectNum multiplies every term: attribute 1000, rate 200 and effectNum 3
                    // give 1000 * 3 * 200 / 1000 = 600.
                    dps.baseDmg += value * EffectNum * proValue / 1000.0f;
                }
                i++;
            }

            Exec_Race(pSkill, target, dps);

            CalculateDmgAdd(pSkill, target, dps);

            Exec_AttackDmgBuff(dps);
            Exec_BeHitDmgBuff(dps);

            DmgFormulas(dps);

            target.FightBase.Eventer.OnCalcDmgEffect.Emit(pSkill.OwnerRole, target, pSkill.AfterSkillConf.Id, pSkill);

            Exec_BeHitReceiveDmgBuff(dps);

            //吸血
            SuckBlood(pSkill.OwnerRole, dps.dmg, pSkill);

            return dps;
        }
        /// <summary>
        /// 伤害计算中伤害增减的值
        /// </summary>
        /// <param name="skill"></param>
        /// <param name="to"></param>
        /// <param name="dps"></param>
        private static void CalculateDmgAdd(FightAfterSkill skill, FightRole to, DpsData dps)
        {

            // The result of the lookup is not checked; whatever the out value holds is used as the
            // lost-health weight.
            FightProperty.TryGetValue(to, RoleAE.HpLose, out float hpLosePercent);

            FightRole role = skill.OwnerRole;

            var mainSkill = skill.GetMainSkill();
            float dmg;
            // A main skill flagged BeatBack adds the caster's BeatBackCauseDam; a null main skill
            // takes the plain branch.
            if (mainSkill == null || !mainSkill.BeatBack)
            {
                // Worked in FixedPoint and converted once: the caster's bonus plus its bonus
                // against the target's camp plus lost-health scaling, minus the target's reduction
                // and its reduction against the caster's camp.
                dmg = (role.Data.CauseDam.Fixed
                            + GetRoleCampCauseDam(role, to.Data.Race).Fixed
                            + role.Data.TargetLostHpCauseDam.Fixed * (FixedPoint)hpLosePercent
                            - to.Data.DamRe.Fixed
                            - GetRoleCampDamRe(to, role.Data.Race).Fixed).Scalar;
            }
            else
            {
                dmg = (role.Data.CauseDam.Fixed
                            + GetRoleCampCauseDam(role, to.Data.Race).Fixed
                            + role.Data.TargetLostHpCauseDam.Fixed * (FixedPoint)hpLosePercent
                            + role.Data.BeatBackCauseDam.Fixed
                            - to.Data.DamRe.Fixed
                            - GetRoleCampDamRe(to, role.Data.Race).Fixed).Scalar;
            }

            // Appended to dmgAdd, which DmgFormulas applies only when dmgType is not 1.
            dps.dmgAdd.AddAppend(dmg);
        }
        private static AttributeNumeric GetRoleCampCauseDam(FightRole role, int camp)
        {
            // A camp outside the four listed gets a new zero numeric, so an unrecognised race adds
            // or subtracts nothing.
            switch (camp)
            {
                case CampType.Intuition:
                    return role.Data.IntuitionCauseDam;
                case CampType.SincereL:
                    return role.Data.SincereCauseDam;
                case CampType.Empathy:
                    return role.Data.EmpathyCauseDam;
                case CampType.Duty:
                    return role.Data.DutyCauseDam;
            }
            return new AttributeNumeric(0);
        }
        private static AttributeNumeric GetRoleCampDamRe(FightRole role, int camp)
        {
            // Mirror of GetRoleCampCauseDam for the reduction side, with the same zero fallback.
            switch (camp)
            {
                case CampType.Intuition:
                    return role.Data.IntuitionDamRe;
                case CampType.SincereL:
                    return role.Data.SincereDamRe;
                case CampType.Empathy:
                    return role.Data.EmpathyDamRe;
                case CampType.Duty:
                    return role.Data.DutyDamRe;
            }
            return new AttributeNumeric(0);
        }
        /// <summary>
        /// 高解析度之伤害计算方法
        /// </summary>
        /// <returns>计算出的伤害值</returns>
        private static float CalculateCritDmgAdd(FightAfterSkill skill, DpsData data)
        {
            // skill is dereferenced directly, so this needs the record's skillLog to be a
            // FightAfterSkill.
            var roleAttributeData = skill.OwnerRole;
            FightRole target = data.to;
            FightProperty.TryGetValue(target, RoleAE.HpLose, out float hpLosePercent);
            FightProperty.TryGetValue(target, RoleAE.Hp, out float hpCurrent);

            // Sums crit power, lost- and current-health scaling, the main skill's slot crit bonus
            // and any CriCalDmgAdd on the record, minus the target's crit resistance.
            float critDamAdd = (roleAttributeData.Data.CriticalPower.Fixed
                            + roleAttributeData.Data.TargetLostHpCritDam.Fixed * (FixedPoint)hpLosePercent
                            + roleAttributeData.Data.TargetCurrentHpCritDam.Fixed * (FixedPoint)hpCurrent
                            + GetRoleSkillCritDam(skill).Fixed
                            + data.CriCalDmgAdd.Fixed
                            - target.Data.CritDamRe.Fixed).Scalar;

            // Per mille to multiplier: a total of 1500 gives 1.5, so the crit deals one and a half
            // times the defended damage; a total under 1000 shrinks it.
            critDamAdd = critDamAdd / 1000f;
            return critDamAdd;
        }

        /// <summary>
        /// 技能治疗增减   套在角色上，但数据绑定到技能上
        /// </summary>
        /// <param name="skill"></param>
        /// <returns></returns>
        public static AttributeNumeric GetRoleSkillTreAdd(FightAfterSkill skill)
        {
            // Codes 1, 2 and 3 pick the cure, crit and hit slot bonuses inside GetRoleSkillAdd.
            return GetRoleSkillAdd(skill, 1);
        }
        public static AttributeNumeric GetRoleSkillCritDam(FightAfterSkill skill)
        {
            return GetRoleSkillAdd(skill, 2);
        }
        public static AttributeNumeric GetRoleSkillHitAdd(FightAfterSkill skill)
        {
            return GetRoleSkillAdd(skill, 3);
        }
        private static AttributeNumeric GetRoleSkillAdd(FightAfterSkill skill, int type)
        {
            if (skill == null) return new AttributeNumeric(0);
            // The bonus belongs to the slot of the main skill, not to the after-skill itself.
            var mainSkill = skill.GetMainSkill();
            if (mainSkill == null) return new AttributeNumeric(0);
            // The slot is the main skill's position in its owner's ShowSkills, first match
            // winning: ShowSkills [101, 205, 330] with id 205 gives index 1, which is slot 2.
            List<int> skills = mainSkill.OwnerRole.ShowSkills;
            int id = mainSkill.SkillConf.Id;
            for (int i = 0; i < skills.Count; i++)
            {
                if (skills[i] == id)
                {
                    if (type == 1)
                    {
                        return GetRoleSkillTreAdd(mainSkill.OwnerRole, i);
                    }
                    else if (type == 2)
                    {
                        return GetRoleSkillCritDam(mainSkill.OwnerRole, i);
                    }
                    else
                    {
                        // Any type other than 1 or 2 falls through to the hit bonus.
                        return GetRoleSkillHitAdd(mainSkill.OwnerRole, i);
                    }
                }
            }
            // A main skill absent from ShowSkills gets zero.
            return new AttributeNumeric(0);
        }

        private static AttributeNumeric GetRoleSkillTreAdd(FightRole role, int index)
        {
            // Converts the zero-based list index to the one-based slot; positions past the fourth
            // return zero.
            index++;
            switch (index)
            {
                case 1: return role.Data.Skill1TreAdd;
                case 2: return role.Data.Skill2TreAdd;
                case 3: return role.Data.Skill3TreAdd;
                case 4: return role.Data.Skill4TreAdd;
            }
            return new AttributeNumeric(0);
        }
        private static AttributeNumeric GetRoleSkillCritDam(FightRole role, int index)
        {
            // Same index-to-slot mapping as the cure bonus, for crit damage.
            index++;
            switch (index)
            {
                case 1: return role.Data.Skill1CritCauseDam;
                case 2: return role.Data.Skill2CritCauseDam;
                case 3: return role.Data.Skill3CritCauseDam;
                case 4: return role.Data.Skill4CritCauseDam;
            }
            return new AttributeNumeric(0);
        }
        private static AttributeNumeric GetRoleSkillHitAdd(FightRole role, int index)
        {
            // Same index-to-slot mapping, for the hit bonus.
            index++;
            switch (index)
            {
                case 1: return role.Data.Skill1HitAdd;
                case 2: return role.Data.Skill2HitAdd;
                case 3: return role.Data.Skill3HitAdd;
                case 4: return role.Data.Skill4HitAdd;
            }
            return new AttributeNumeric(0);
        }

        private static void SuckBlood(FightRole role, float dmg, ISkill skill)
        {
            // A caster under BuffStateNoCure gets no life steal.
            if (PreTreCheck(role)) return;
            // Per mille of the damage dealt: SuckBlood 100 and dmg 2500 give 250.
            float suck = role.Data.SuckBlood.Value * dmg / 1000f;
            // Zero, from no SuckBlood or zero damage, skips both the heal and the message.
            if (suck == 0) return;
            // The caster heals itself, being both source and target of the cure.
            role.ReceiveCure(role, suck, skill as FightAfterSkill);
            ComModifyHealth data = new ComModifyHealth();
            data.from = role.Data.Rid;
            data.to = role.Data.Rid;
            data.num = suck;
            // Health is read after ReceiveCure, so the message carries the value as it stands
            // after the heal.
            data.nhp = role.CurrentHealth.Value;
            data.mhp = role.CurrentHealth.MaxValue;
            role.FightBase.SendCmd(data);
        }
        /// <summary>
        /// Each key camp restrains its value camp, forming the cycle Intuition over SincereL over
        /// Empathy over Intuition; Duty has no entry.
        /// </summary>
        private static Dictionary<byte, byte> RestrainList = new Dictionary<byte, byte>()
        {
            {CampType.Intuition,CampType.SincereL },
            {CampType.SincereL,CampType.Empathy },
            {CampType.Empathy,CampType.Intuition }
        };
        /// <summary>
        /// 计算克制数值
        /// </summary>
        /// <param name="pSkill"></param>
        /// <param name="pTo"></param>
        /// <param name="dps"></param>
        private static void Exec_Race(FightAfterSkill pSkill, FightRole pTo, DpsData dps)
        {
            FightRole role = pSkill.OwnerRole;
            // Both rates are per mille and are compared with rolls from Rand(1, 1000).
            float lostHoldVal = role.Data.LostHold.Value;
            float underStandVal = role.Data.UnderStand.Value;

            // Duty on either side skips the camp adjustment entirely.
            if (role.Data.Race != CampType.Duty && pTo.Data.Race != CampType.Duty)
            {
                bool isRestraint = false;
                if (RestrainList.TryGetValue(role.Data.Race, out byte race))
                {
                    isRestraint = pTo.Data.Race == race;
                }
                // Restraining the target adds 150 to UnderStand; every other pairing, same camp or
                // being restrained, adds 150 to LostHold.
                if (isRestraint)
                {
                    underStandVal += 150;
                }
                else
                {
                    lostHoldVal += 150;
                }
            }
            ModifyHpType type = ModifyHpType.None;
            var HasBuffTypes = pTo.Data.BuffStore.HasBuffTypes;
            // A target with BuffStateCritSpecialHit forces the crit outcome unless the LostHold
            // check succeeds first.
            if (HasBuffTypes.Contains(BuffType.BuffStateCritSpecialHit))
            {
                type = ModifyHpType.CriCal;
            }
            // 失算概率
            if (type == ModifyHpType.LostHold || !HasBuffTypes.Contains(BuffType.BuffPierceImmune) && !pSkill.AfterSkillConf.MustHit && lostHoldVal >= role.FightBase.Rand(1, 1000))
            {
                // LostHold needs the target to lack BuffPierceImmune, the skill not to be MustHit
                // and the roll to come in at or under lostHoldVal; && binds before ||, so these
                // only matter when type is not LostHold.
                dps.modifyType = (int)ModifyHpType.LostHold;
                pTo.FightBase.Eventer.OnLostHold.Emit(pSkill.OwnerRole, pTo, pSkill.AfterSkillConf.Id, pSkill);
            }
            else if (type == ModifyHpType.CriCal || role.Data.Critical.Value >= role.FightBase.Rand(1, 1000))
            {
                // 暴击概率
                dps.modifyType = (int)ModifyHpType.CriCal;
                // Each check draws from Rand only when reached, so a forced crit skips both the
                // crit roll and the UnderStand roll.
                pTo.FightBase.Eventer.OnCriCal.Emit(pSkill.OwnerRole, pTo, pSkill.AfterSkillConf.Id, pSkill);
            }
            else if (type == ModifyHpType.UnderStand || underStandVal >= role.FightBase.Rand(1, 1000))
            {
                // UnderStand is rolled only after both LostHold and crit have missed.
                dps.modifyType = (int)ModifyHpType.UnderStand;
                pTo.FightBase.Eventer.OnUnderStand.Emit(pSkill.OwnerRole, pTo, pSkill.AfterSkillConf.Id, pSkill);
            }
            else
            {
                // No outcome leaves modifyType untouched and fires OnNormalDmg.
                pTo.FightBase.Eventer.OnNormalDmg.Emit(pSkill.OwnerRole, pTo, pSkill.AfterSkillConf.Id, pSkill);
            }
        }

        public static void DmgFormulas(DpsData dps)
        {
            if (dps.dmgType == 1)
            {
                // These are set before revisions run, so a revision can still change coef or the
                // ignore-defence base for this type.
                dps.coef = 1;
                dps.ignoreDef.SetBase(1000);
            }
            var skill = dps.skillLog as FightAfterSkill;
            if (skill != null)
            {
                // Revisions run before defence and the add fields are read, so changes to coef,
                // finalIgnoreDef or finalDmgAdd take effect.
                skill.OnDpsRevisi(dps);
            }

            float def = dps.to.Data.Def.Value;
            // Defence is cut by two per-mille ignore factors in turn and then floored at 0: def
            // 800 with ignoreDef 250 becomes 600; if ignoreDef's Value stays at the 1000 base set
            // above, def drops to 0.
            def *= 1.0f - dps.ignoreDef.Value / 1000f;
            def *= 1.0f - dps.finalIgnoreDef.Value / 1000f;
            def = Math.Max(0, def);

            // Mitigation is 1000 / (3.5 * def + 1140): def 0 gives about 0.877, def 400 gives 1000
            // / 2540, about 0.394, so 3000 base at coef 1 deals about 1181.
            dps.dmg = dps.baseDmg * dps.coef * (1000f / (def * 3.5f + 1140));
            // LostHold cuts 30%, UnderStand adds 30%, and crit multiplies by CalculateCritDmgAdd.
            if (dps.modifyType == (int)ModifyHpType.LostHold)
            {
                dps.dmg -= dps.dmg * 300 / 1000f;
            }
            else if (dps.modifyType == (int)ModifyHpType.CriCal)
            {
                dps.dmg *= CalculateCritDmgAdd(skill, dps);
            }
            else if (dps.modifyType == (int)ModifyHpType.UnderStand)
            {
                dps.dmg += dps.dmg * 300 / 1000f;
            }
            // dmgAdd is per mille, so a Value of 1000 leaves damage unchanged.
            if (dps.dmgType != 1)
            {
                dps.dmg *= dps.dmgAdd.Value / 1000f;
            }


            dps.dmg *= dps.finalDmgAdd.Value / 1000f;

            // The cap set by the ExtraDmg_4 and MaxDmg types is applied after every multiplier.
            if (dps.MaxDmg > 0) dps.dmg = Math.Min(dps.dmg, dps.MaxDmg);

            // finalDmg is a copy of dmg at this point; the receive hooks see the record
            // afterwards.
            dps.finalDmg = dps.dmg;
        }


        #region 技能修正函数
        public static Action<IDps, FightAfterSkill> GetDpsRevisiFunction(int type)
        {
            // Codes 100 to 104 act on DpsData and 200 and 201 on TreData; any other code returns
            // null.
            switch (type)
            {
                case 100: return DpsDmgUp;
                case 101: return DpsCoefUp;
                case 102: return DpsFinalIgnoreUp;
                case 103: return DpsAddDmgUp;
                case 104: return DpsAddDmgByDeathNumUp;
                case 200: return DpsTreUp;
                case 201: return DpsTreByLostHpUp;
            }
            return null;
        }
        private static void DpsDmgUp(IDps data, FightAfterSkill afterSkill)
        {
            // Each revision returns at once when handed the other kind of record.
            if (!(data is DpsData dps)) return;
            // RevisiParams[0] goes straight into finalDmgAdd, which DmgFormulas applies per mille.
            dps.finalDmgAdd.AddAppend(afterSkill.AfterSkillConf.RevisiParams[0]);
        }
        private static void DpsCoefUp(IDps data, FightAfterSkill afterSkill)
        {
            if (!(data is DpsData dps)) return;
            if (FightProperty.TryGetValue(dps.from, afterSkill.AfterSkillConf.RevisiParams[0], out float proValue))
            {
                // Scales coef by the caster's attribute over 1000 * RevisiParams[1]: attribute 500
                // with 2 gives 1 + 500 / 2000 = 1.25. A zero divisor gives an infinite or NaN
                // float, not an exception.
                dps.coef *= 1 + proValue / (1000f * afterSkill.AfterSkillConf.RevisiParams[1]);
            }
        }
        private static void DpsFinalIgnoreUp(IDps data, FightAfterSkill afterSkill)
        {
            if (!(data is DpsData dps)) return;
            int cnt = 0;
            // Counts the target's buffs whose config Effect is 0.
            dps.to.Data.BuffStore.ForEach((buff) =>
            {
                if (buff.BuffConf.Effect == 0)
                {
                    cnt++;
                }
            });

            // RevisiParams[0] 200 with two such buffs appends 1000 - 400 = 600; five or more
            // append 0, never a negative value.
            int param = afterSkill.AfterSkillConf.RevisiParams[0] * cnt;
            float num = 1000 - param;
            dps.finalIgnoreDef.AddAppend(Math.Max(0, num));
        }
        private static void DpsAddDmgUp(IDps data, FightAfterSkill afterSkill)
        {
            if (!(data is DpsData dps)) return;
            if (FightProperty.TryGetValue(dps.from, afterSkill.AfterSkillConf.RevisiParams[0], out float proValue))
            {
                // Attribute 2000 with RevisiParams[1] 1 appends 2000 / 1000 = 2 to finalDmgAdd.
                dps.finalDmgAdd.AddAppend(proValue / (1000f * afterSkill.AfterSkillConf.RevisiParams[1]));
            }
        }
        private static void DpsAddDmgByDeathNumUp(IDps data, FightAfterSkill afterSkill)
        {
            if (!(data is DpsData dps)) return;
            // Counts every dead role on the target's side across the whole fight.
            var roles = afterSkill.OwnerRole.FightBase.Roles;
            int num = 0;
            foreach (var item in roles)
            {
                if (item.Data.Side == dps.to.Data.Side && !item.Data.ALive)
                    num++;
            }
            // With no dead allies of the target the revision does nothing.
            if (num == 0) return;

            int param = afterSkill.AfterSkillConf.RevisiParams[0];
            int param2 = afterSkill.AfterSkillConf.RevisiParams[1];
            // Only mode 1 has an effect: it adds RevisiParams[1] per dead role, so 50 with two
            // dead adds 100.
            switch (param)
            {
                case 1://伤害
                    dps.finalDmgAdd.AddAppend(param2 * num);
                    break;

            }
        }
        private static void DpsTreUp(IDps data, FightAfterSkill afterSkill)
        {
            if (!(data is TreData dps)) return;
            // RevisiParams[0] goes straight into finalTreAdd, applied per mille in TreFormulas.
            dps.finalTreAdd.AddAppend(afterSkill.AfterSkillConf.RevisiParams[0]);
        }
        private static void DpsTreByLostHpUp(IDps data, FightAfterSkill afterSkill)
        {
            if (!(data is TreData dps)) return;
            // The heal bonus grows with the target's missing health: HpLose 600 with RevisiParams
            // 100 and 20 gives 600 / 100 * 20 = 120.
            if (!FightProperty.TryGetValue(dps.to, RoleAE.HpLose, out float proValue)) { }
            else
            {
                int param = afterSkill.AfterSkillConf.RevisiParams[0];
                float num = proValue / param;
                dps.finalTreAdd.AddAppend(afterSkill.AfterSkillConf.RevisiParams[1] * num);
            }
        }
        public static bool DpsCommonCheck(IDps data, FightAfterSkill afterSkill)
        {
            // The shared condition runs first; then a DpsData or TreData gets its own check, and
            // any other IDps is rejected.
            if (!CheckDpsRevisiCondition(data, afterSkill.RevisiCondition)) return false;
            if (data is DpsData dps)
            {
                if (!CheckDpsDataCondition(dps, afterSkill.DpsCondition)) return false;
            }
            else
            {
                if (!(data is TreData tre)) return false;
                if (!CheckTreDataCondition(tre, afterSkill.DpsCondition)) return false;
            }
            return true;
        }
        /// <summary>
        /// 检查无修正效果条件
        /// </summary>
        /// <param name="dps"></param>
        /// <param name="argus"></param>
        /// <returns></returns>
        public static bool CheckDpsDataCondition(DpsData dps, Dictionary<string, string> argus)
        {
            if (argus.Count == 0) return true;
            return true;
        }
        public static bool CheckTreDataCondition(TreData dps, Dictionary<string, string> argus)
        {
            if (argus.Count == 0) return true;
            return true;
        }
        /// <summary>
        /// 伤害修正公共条件
        /// </summary>
        public static bool CheckDpsRevisiCondition(IDps data, Dictionary<string, string> argus)
        {
            // No conditions means the revision always applies.
            if (argus.Count == 0) return true;
            // The break below means only the first enumerated entry is examined, and Dictionary
            // defines no order. Its key prefix picks whether the caster (Self) or the target
            // (Enemy, AttrThan) is passed to RoleCheck, always with the full argument map.
            foreach (var item in argus)
            {
                string key = item.Key;
                if (key.StartsWith("Self"))
                {
                    if (!FightTarget.RoleCheck(data.from, argus, data.from))
                    {
                        return false;
                    }
                }
                else if (key.StartsWith("Enemy") || key.StartsWith("AttrThan"))
                {
                    if (!FightTarget.RoleCheck(data.to, argus, data.from))
                    {
                        return false;
                    }
                }
                // CheckCondition then runs on the whole map whatever the prefix, so a first key
                // with any other prefix goes straight to it.
                if (!FightTarget.CheckCondition(argus, data.from, data.from.FightBase)) return false;
                break;
            }
            return true;
        }
        #endregion
    }
}
