/*
 * Child skills are built from SkillAfteratkData config and chained off a main skill. A
 * FightAfterSkill parses its target filters, order and conditions into key-value dictionaries
 * once, at construction. CheckEmit rolls the trigger chance, checks arguments and fills Targets.
 * DirectEmit then runs DoLogic, fires the follow-up skills and calls Clear. Each follow-up comes
 * from the owner role through GetAfterAtk, and its SourceSkillId is set to this skill's Id, so
 * GetMainSkill can walk the chain back to the main skill.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace HotUpdateScripts
{
    public class FightAfterSkill :ISkill
    {
        /// <summary>
        /// 子技能参数
        /// </summary>
        public cfg.Game.SkillAfteratkData AfterSkillConf;
        /// <summary>
        /// 扣除子技能消耗次数
        /// </summary>
        public int DoVal { get; private set; }
        /// <summary>
        /// 目标筛选条件
        /// </summary>
        public List<Dictionary<string, string>> Where = new List<Dictionary<string, string>>();
        /// <summary>
        /// 目标集合
        /// </summary>
        public List<FightRole> Targets;
        /// <summary>
        /// 子技能加成参数
        /// </summary>
        public List<int> SkillArgs;
        /// <summary>
        /// 生效技能触发
        /// </summary>
        public bool EffectSkill { get; set; }
        //原始技能Id
        public int SourceSkillId;
        /// <summary>
        /// 排序条件
        /// </summary>
        public Dictionary<string, string> Order;
        /// <summary>
        /// 修正条件
        /// </summary>
        public Dictionary<string, string> RevisiCondition;
        /// <summary>
        /// 伤害修正条件
        /// </summary>
        public Dictionary<string, string> DpsCondition;
        /// <summary>
        /// 伤害修正，治疗修正类型(预留)
        /// </summary>
        private Action<IDps, FightAfterSkill> DpsRevisiAction;

        /// <summary>
        /// Each Where string becomes its own dictionary, so several filter conditions stay separate
        /// entries in the list.
        /// </summary>
        public FightAfterSkill(FightRole role, cfg.Game.SkillAfteratkData skillConf)
        {
            OwnerRole = role;
            AfterSkillConf = skillConf;
            SkillArgs = skillConf.Argu;
            foreach (string str in AfterSkillConf.Where)
            {
                Where.Add(FightUtils.StrToKV(str));
            }
            Order = FightUtils.StrToKV(AfterSkillConf.Order);
            RevisiCondition = FightUtils.StrToKV(AfterSkillConf.RevisiCondition);
            DpsCondition = FightUtils.StrToKV(AfterSkillConf.DpsCondition);
            // An ExecuteCnt of 0 or below still gives 1 (0 → 1, 3 → 3), so FightSkill.Emit runs
            // the repeat loop at least once.
            DoVal = Math.Max(1, skillConf.ExecuteCnt);
            // OnDpsRevisi checks this for null before use.
            DpsRevisiAction = FightDps.GetDpsRevisiFunction(skillConf.DpsRevisiType);
        }

        /// <summary>
        /// 子技能概率触发
        /// </summary>
        public virtual bool CheckEmit(FightRole target = null)
        {
            // Drops the previous call's targets before rolling; on the first call Targets is still
            // null.
            Targets?.Clear();
            int randomR = OwnerRole.FightBase.Rand(1, 1000);
            FightDebug.Log($"{SourceSkillId} 的子技能 {AfterSkillConf.Id} 触发几率判断：{randomR}");
            // The skill fires only when the roll is not above EmitPR: with EmitPR 300, a roll of
            // 250 passes and 301 fails.
            if (randomR > AfterSkillConf.EmitPR)
            {
                return false;
            }

            if (!FightArgu.CheckAfterSkillArgu(AfterSkillConf))
            {
                return false;
            }

            //找到符合发动条件的角色
            (bool emit, List<FightRole> findRes) = FightTarget.GetAfterSkillTarget(this, target);
            // Targets is assigned even when the conditions fail and is then emptied, so callers
            // reading it afterwards, such as FightSkill.Emit, see no stale roles.
            Targets = findRes;
            if (!emit)
            {
                Targets.Clear();
                FightDebug.Log($"{AfterSkillConf.Id}.释放条件不符合");
                return false;
            }

            // With no targets found, Targets is left as the empty list and the emit fails.
            if (findRes.Count == 0)
            {
                FightDebug.Log($"{AfterSkillConf.Id}.没有找到目标");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Follow-up skills go through here, so each of them rolls and picks targets on its own.
        /// </summary>
        public bool Emit(FightRole target = null)
        {
            if (CheckEmit(target))
            {
                DirectEmit();
                return true;
            }
            return false;
        }


        /// <summary>
        /// 子技能发动，发动随机先发动随机 指定》判断依赖发动条件（次数，是否已发动）》发动概率》选完目标》继续下一发动》
        /// </summary>
        public void DirectEmit()
        {
            // DirectEmit does not re-check; FightSkill.Emit calls it directly after one CheckEmit,
            // to repeat the same targets DoVal times.
            FightDebug.Log($"{OwnerRole.Data.UniqueId}.{SourceSkillId} 触发子技能：{AfterSkillConf.Id}");
            DoLogic();
            DoFollowSK();
            Clear();
        }

        /// <summary>
        /// 技能生效触发
        /// </summary>
        protected void DoEffectSK(bool takeEffect, FightRole target)
        {
            // Subclasses call this after applying an effect: success fires SucFollowSK and failure
            // fires FailFollowSK, both passing the affected target on.
            if (takeEffect)
            {
                DoTakeEffectSK(target);
            }
            else
            {
                DoLoseEfficacySK(target);
            }
        }

        /// <summary>
        /// 执行子技能 //子技能在这之后建议子类不要覆盖，影响后续前置判定逻辑
        /// </summary>
        protected virtual void DoLogic()
        {
            FightDebug.Log($"子技能通用逻辑：{AfterSkillConf.Id}");
        }

       
        /// <summary>
        /// 执行后续子技能
        /// </summary>
        private void DoFollowSK()
        {
            FightDebug.Log($"释放成功<后续子技能>触发：{AfterSkillConf.Id}, FollowSK: {AfterSkillConf.FollowSK.Count}");
            for (int i = 0; i < AfterSkillConf.FollowSK.Count; i++)
            {
                // A follow-up gets a null target, so it picks its own targets, and it is not
                // marked as an effect skill.
                FightAfterSkill childSkill = OwnerRole.GetAfterAtk(AfterSkillConf.FollowSK[i]);
                childSkill.SourceSkillId = AfterSkillConf.Id;
                childSkill.Emit(null);
            }
        }

        /// <summary>
        /// 作用子技能效果生成功
        /// </summary>
        private void DoTakeEffectSK(FightRole target)
        {
            FightDebug.Log($"技能效果生效成功触发：{AfterSkillConf.Id}, SucFollowSK: {AfterSkillConf.SucFollowSK.Count}");
            for (int i = 0; i < AfterSkillConf.SucFollowSK.Count; i++)
            {
                FightAfterSkill childSkill = OwnerRole.GetAfterAtk(AfterSkillConf.SucFollowSK[i]);
                childSkill.SourceSkillId = AfterSkillConf.Id;
                // EffectSkill is set before Emit so the child's DoLogic can see it; the child's
                // Clear resets it after its DirectEmit.
                childSkill.EffectSkill = true;
                childSkill.Emit(target);
            }
        }

        private void DoLoseEfficacySK(FightRole target)
        {
            FightDebug.Log($"技能效果生效失败触发：{AfterSkillConf.Id}, FailFollowSK: {AfterSkillConf.FailFollowSK.Count}");
            for (int i = 0; i < AfterSkillConf.FailFollowSK.Count; i++)
            {
                FightAfterSkill childSkill = OwnerRole.GetAfterAtk(AfterSkillConf.FailFollowSK[i]);
                childSkill.SourceSkillId = AfterSkillConf.Id;
                childSkill.EffectSkill = true;
                childSkill.Emit(target);
            }
        }

        /// <summary>
        /// 获取子技能父技能
        /// </summary>
        public FightSkill GetMainSkill()
        {
            // Walks the SourceSkillId chain: for main 100 → child 200 → follow 300, skill 300
            // finds 200 in AfterSkills, and 200 finds 100 in Skills. If the id is in neither
            // table, the result is null.
            if (OwnerRole.Data.Skills.TryGetValue(SourceSkillId, out FightSkill skill))
            {
                return skill;
            }
            else if (OwnerRole.Data.AfterSkills.TryGetValue(SourceSkillId, out FightAfterSkill afterSkill))
            {
                return afterSkill.GetMainSkill();
            }
            return null;
        }

        public void OnDpsRevisi(IDps dps)
        {
            if (DpsRevisiAction == null) return;
            // The revision applies only when an action exists and FightDps.DpsCommonCheck accepts
            // this event for this skill.
            if (!FightDps.DpsCommonCheck(dps, this)) return;
            DpsRevisiAction(dps, this);
        }

        public virtual void Clear()
        {
            // Runs at the end of every DirectEmit, so an EffectSkill flag set by a parent does not
            // carry over into the next trigger.
            EffectSkill = false;
        }
    }

    internal class FightEffectSkill: FightAfterSkill
    {
        //效果值
        public virtual float EffectValue { get;protected set; }

        public FightEffectSkill(FightRole role, cfg.Game.SkillAfteratkData skillConf):base(role, skillConf)
        {
            
        }

        /// <summary>
        /// Also zeroes EffectValue, so each trigger starts from no effect value.
        /// </summary>
        public override void Clear()
        {
            base.Clear();
            EffectValue = 0;
        }
    }
}
