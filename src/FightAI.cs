/*
 * Chooses and fires skills for fight roles that act automatically. AutoEmitSkill takes the role's
 * next skill, gets a role id from PredictTarget, stores it as its side's last target and emits the
 * skill; a -1 id stops it. PredictTarget keeps the earlier target while it is alive and fits the
 * skill. Otherwise AutoSelectTarget picks among living roles on the aimed side, using the race
 * cycle in GetHeroCampRestraint.
 */
using System;
using cfg.Game;
using System.Collections.Generic;

namespace HotUpdateScripts
{
    public class FightAI
    {
        FightBase FightBase;
        /// <summary>
        /// Scratch list for AutoSelectTarget, cleared at the start of each selection; afterwards it
        /// holds that selection's living candidates sorted by health ratio.
        /// </summary>
        List<FightRole> TempRole = new List<FightRole>();
        public FightAI(FightBase fightBase)
        {
            FightBase = fightBase;
        }

        public void AutoEmitSkill(FightRole pFightRole)
        {
            // The config is read at level 1; one that is not SkillAtkData becomes null, so
            // PredictTarget logs and returns -1 and nothing is emitted.
            int skillId = pFightRole.GetNextSkillId();
            SkillAtkData skillData = FightBase.GetSkillConfig(skillId, 1) as SkillAtkData;
            int target = PredictTarget(pFightRole, skillData, FightBase.GetLastSelectTarget(pFightRole.Data.Side));
            if (target == -1)
            {
                return;
            }
            FightBase.SetLastSelectTarget(pFightRole.Data.Side, target);
            FightBase.EmitSkill(skillId, target);
        }
        /// <summary>
        /// Races cycle: 1 restrains 2, 2 restrains 3 and 3 restrains 1. Returns 1 when my race
        /// restrains the target's, 3 for the reverse, else 2; e.g. races 2 vs 1 give 3.
        /// </summary>
        public static int GetHeroCampRestraint(int myRaceId, int targetRaceId)
        {
            if (GetHeroRestraint(myRaceId) == targetRaceId)
            {
                return 1;// 我方种族克对方种族
            }
            else if (GetHeroRestraint(targetRaceId) == myRaceId)
            {
                return 3; // 对方种族克我方种族
            }

            return 2; // 无克制
        }

        private static int GetHeroRestraint(int raceId)
        {
            switch (raceId)
            {
                case 1:
                    return 2;
                case 2:
                    return 3;
                case 3:
                    return 1;
                default:
                    return 0;
            }
        }
        /// <summary>
        /// 防止没有边填一些默认值
        /// </summary>

        public int PredictGeneralSkillTarget(FightRole curRole)
        {
            SkillAtkData skillData = FightBase.GetSkillConfig(curRole.ShowSkills[0], 1) as SkillAtkData;
            // With 0 as the earlier target, the auto-selection picks the target unless some role
            // has Rid 0.
            return PredictTarget(curRole, skillData, 0);
        }

        public int PredictTarget(FightRole curRole, SkillAtkData skill, int beforeTarget)
        {
            if (skill == null)
            {
                FightDebug.Error("技能为空");
                return -1;
            }
            FightRole targetRole = FightBase.Roles.Find(role => role.Data.Rid == beforeTarget);
            // Target 0 or Friend aims at the caster's own side, anything else at the other; any
            // side but 1 counts as side 2. For Target 0 the earlier target is kept on either side
            // while it is alive.
            int targetSide = (skill.Target == (int)FightGroupType.Friend || skill.Target == 0) ?
                     (curRole.Data.Side == 1 ? 1 : 2) :
                     (curRole.Data.Side == 1 ? 2 : 1);
            if (targetRole == null || !targetRole.Data.ALive
                || (skill.Target != 0 && targetRole.Data.Side != targetSide))
            {
                targetRole = AutoSelectTarget(curRole, targetSide);
                if (targetRole == null)
                {
                    FightDebug.Error("没有找到目标");
                    return -1;
                }
            }
            return targetRole.Data.Rid;
        }

        private FightRole AutoSelectTarget(FightRole currentRole, int targetSide)
        {
            TempRole.Clear();

            foreach (FightRole target in FightBase.Roles)
            {
                if (target.Data.ALive && target.Data.Side == targetSide)
                {
                    TempRole.Add(target);
                }
            }
            if (TempRole.Count == 0)
            {
                return null;
            }
            else if (TempRole.Count == 1)
            {
                return TempRole[0];
            }

            TempRole.Sort((a, b) =>
            {
                float aHp = a.Data.Hp.Value / a.Data.MaxHp.Value;
                float bHp = b.Data.Hp.Value / b.Data.MaxHp.Value;
                return aHp.CompareTo(bHp);
            });
            FightRole min = TempRole[0];
            float minPer = min.Data.Hp.Value / min.Data.MaxHp.Value;
            // A role under 20% health wins outright; e.g. ratios 0.15 and 0.6 return the 0.15
            // role, while 0.3 and 0.6 go on to the race check, which scans weakest first.
            if (minPer < 0.2f)
            {
                return min;
            }
            else
            {
                var r = TempRole.Find(target => GetHeroCampRestraint(currentRole.Data.Race, target.Data.Race) == 1);
                if (r != null)
                {
                    return r;
                }
                else
                {
                    return min;
                }
            }

        }



        public void Clear()
        {

        }
    }
}
