/*
 * Triggers one follow-up skill, chosen with equal odds from the ids in SkillArgs. CheckEmit rolls
 * against EmitPR, checks the config, picks the skill into CurRandSkill and resolves targets using
 * that picked skill. DoLogic then emits the stored skill, so CheckEmit must run before DoLogic.
 * Clear drops the stored choice.
 */
using cfg.Game;

namespace HotUpdateScripts
{
    class FightRandSkill : FightAfterSkill
    {
        /// <summary>
        /// Set in CheckEmit, emitted in DoLogic, and set to null by Clear.
        /// </summary>
        FightAfterSkill CurRandSkill;
        public FightRandSkill(FightRole role, SkillAfteratkData skillConf) : base(role, skillConf)
        {
        }

        public override bool CheckEmit(FightRole target = null)
        {
            // Old targets are cleared first, so a failed roll or config check leaves none behind.
            Targets?.Clear();
            var randN = OwnerRole.FightBase.Rand(1, 1000);
            FightDebug.Log($"{SourceSkillId} 的子技能 {AfterSkillConf.Id} 触发几率判断：{randN}");
            // EmitPR is per mille against a 1 to 1000 roll; for example, EmitPR 250 passes on
            // rolls of 250 or less.
            if (randN > AfterSkillConf.EmitPR)
                return false;

            //检查释放技能的自身状态
            if (!FightArgu.CheckAfterSkillArgu(AfterSkillConf))
                return false;

            CurRandSkill = RandSkill();
            // Targets are looked up for the picked skill, not for this wrapper, and become this
            // skill's targets.
            var (success, roles) = FightTarget.GetAfterSkillTarget(CurRandSkill, target);
            Targets = roles;
            if (!success)
            {
                Targets.Clear();
                FightDebug.Log($"{AfterSkillConf.Id}.释放条件不符合");
                return false;
            }

            if (roles.Count == 0)
            {
                FightDebug.Log($"{AfterSkillConf.Id}.没有找到目标");
                return false;
            }
            return true;
        }

        /// <summary>
        ///根据随机规则取随机技能
        /// </summary>
        /// <returns></returns>
        public FightAfterSkill RandSkill()
        {
            if (this.SkillArgs.Count == 0)
                return null;
            // Splits 1000 into equal bands. With 3 ids each band is about 333.3, so a roll of 400
            // falls in the second band and picks SkillArgs[1].
            var avgNum = 1000f / SkillArgs.Count;
            var r = OwnerRole.FightBase.Rand(1,1000);
            for (int i = 0; i < SkillArgs.Count; i++)
            {
                var pre = avgNum * (i + 1);
                if (r <= pre)
                {
                    // The 1-based position of the pick is passed to SetMainSkillParam before the
                    // skill is fetched.
                    OwnerRole.FightBase.SetMainSkillParam(i + 1);
                    var afr = OwnerRole.GetAfterAtk(SkillArgs[i]);
                    // Marks the picked skill as coming from this skill's config id.
                    afr.SourceSkillId = this.AfterSkillConf.Id;
                    return afr;
                }
            }

            return null;
        }

        protected override void DoLogic()
        {
            FightDebug.Log($"随机释放技能执行逻辑...");
            CurRandSkill?.Emit();
        }

        public override void Clear()
        {
            base.Clear();
            CurRandSkill = null;
        }
    }
}
