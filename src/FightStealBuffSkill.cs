/*
 * Moves buffs of one effect type from each target onto the skill's owner. Each matching buff is
 * attached to the owner with its stack count and remaining rounds, then ended on the target. A
 * per-target cap and an overall cap limit how many are taken, and DoEffectSK runs once per target.
 */
using cfg.Game;

namespace HotUpdateScripts
{
    class FightStealBuffSkill : FightAfterSkill
    {
        public FightStealBuffSkill(FightRole role, SkillAfteratkData skillConf) : base(role, skillConf)
        {

        }



        protected override void DoLogic()
        {
            FightDebug.Log("StealBuff类技能执行逻辑...");
            int effectType = SkillArgs[0];
            // An argument of -1 means no limit and is mapped to 999.
            int singleCnt = SkillArgs[1] == -1 ? 999 : SkillArgs[1];
            int totalCnt = SkillArgs[2] == -1 ? 999 : SkillArgs[2];
            // This counter is shared by every target through the closure, so the total cap spans
            // the whole cast.
            int curCnt = 0;
            Targets.ForEach((target) =>
            {
                bool takeEffect = false;
                if (curCnt < totalCnt)
                {
                    int cnt = 0;
                    target.Data.BuffStore.ForEach((buff) =>
                    {
                        if (buff.BuffConf.Effect == effectType && cnt < singleCnt && curCnt < totalCnt)
                        {
                            (var tipsType, _) = OwnerRole.Data.BuffStore.Attach(this, buff.BuffConf.Id, 1000, buff.OverlapNum, buff.AlwaysExist ? -1 : buff.Round, 0f, true);
                            bool suc = tipsType == EffectTipsType.Success;
                            // The target's buff ends and both counters advance whether or not the
                            // attach succeeded. Only a success sets takeEffect.
                            buff.End(this);

                            curCnt++;
                            cnt++;
                            takeEffect |= suc;
                        }
                    });

                }          
                // Targets reached after the total cap still get DoEffectSK, with false. For
                // example, with caps 1 and 2, targets three and later get nothing.
                DoEffectSK(takeEffect, target);
            });
        }
    }
}
