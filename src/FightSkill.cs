/*
 * Runs one main skill: it opens a main skill log, then walks the configured child skill ids and
 * then any inserted ids, logging and emitting each child DoVal times. CD tracks the cooldown
 * countdown, which MinusCD lowers and ResetCD refills from MaxCD.
 */
using System.Collections.Generic;
using System.Linq;

namespace HotUpdateScripts
{
    public class FightSkill
    {
        public FightRole OwnerRole;
        public int MaxCD;
        public int CD = 0;
        public List<int> ChildSkillsId;
        public cfg.Game.SkillAtkData SkillConf;
        public int SkillLv;
        public bool BeatBack;
        /// <summary>
        /// 当前技能子技能的作用目标,客户端表现用
        /// </summary>
        public List<FightRole> CurChildTargets = new List<FightRole>();
        public FightSkill(FightRole role, cfg.Game.SkillAtkData skillConf, int skillLv)
        {
            OwnerRole = role;
            SkillConf = skillConf;
            SkillLv = skillLv;
            ChildSkillsId = skillConf.ChildSkill.Id;
            MaxCD = skillConf.CD;
            CD = 0;
        }

        /// <summary>
        /// Ids queued by InsertAfterSkill, including ones queued while Emit is running, are handled
        /// after the configured children in the same Emit.
        /// </summary>
        private Queue<int> insertSkills = new Queue<int>();
        ///发动技能
        public void Emit(int target = 0)
        {
            FightDebug.Log($"主技能触发：{SkillConf.Id} ");
            OwnerRole.FightBase.SetMainSkillLog(CreateMainSkillLog(target));
            // The loop goes on while configured ids remain or the queue is non-empty; once i
            // passes the configured list, each step dequeues one inserted id.
            for (int i = 0; i < ChildSkillsId.Count || insertSkills.Count > 0; i++)
            {
                FightAfterSkill skillConf = OwnerRole.GetAfterAtk(i < ChildSkillsId.Count ? ChildSkillsId[i] : insertSkills.Dequeue());
                skillConf.SourceSkillId = SkillConf.Id;
                bool canEmit = skillConf.CheckEmit();
                CurChildTargets.Clear();
                if(skillConf.Targets != null) CurChildTargets.AddRange(skillConf.Targets);
                // CheckEmit runs once, but a log entry is made for each repeat even when the check
                // failed, and every repeat reuses the same Targets.
                for (int j = 0; j < skillConf.DoVal; j++)
                {
                    OwnerRole.FightBase.CreateAfterSkillLog(skillConf.Targets);
                    if (canEmit) skillConf.DirectEmit();
                    OwnerRole.FightBase.PacketAfterSkillLog();
                }
            }
            Clear();
            OwnerRole.FightBase.SendMainSkillLog();
        }
        private ComSkillAtk CreateMainSkillLog(int target)
        {
            ComSkillAtk skillAtk = new ComSkillAtk();
            skillAtk.target = target;
            skillAtk.from = OwnerRole.Data.Rid;
            skillAtk.skillid = SkillConf.Id;
            skillAtk.lv = SkillConf.Level;
            return skillAtk;
        }

        public void InsertAfterSkill(int skillId)
        {
            insertSkills.Enqueue(skillId);
        }

        /// <summary>
        /// Only a positive CD is lowered, and it is clamped at 0: CD 2 with val 3 gives 0.
        /// </summary>
        public int MinusCD(int val = 1)
        {
            if (CD > 0)
            {
                CD -= val;
                if (CD < 0) CD = 0;
                SetCD(CD);
            }
            return CD;
        }

        public int ResetCD()
        {
            CD = MaxCD;
            return CD;
        }

        public int SetCD(int newVal)
        {
            CD = newVal;
            return CD;
        }

        public void Clear()
        {
            BeatBack = false;
        }
    }
}
