/*
 * Takes a share of one property from each target and splits it among recipients. SkillArgs are [0]
 * the property read, [1] the property changed, [2] the per-mille share, and [3] the recipient
 * choice. Recipients are chosen once per cast.
 */
using cfg.Game;
using System.Collections.Generic;

namespace HotUpdateScripts
{
    /// <summary>
    /// 掠夺属性类
    /// </summary>
    class FightRobProSkill : FightAfterSkill
    {

        public FightRobProSkill(FightRole role, SkillAfteratkData skillConf) : base(role, skillConf) { }

        protected override void DoLogic()
        {
            FightDebug.Log($"RobPro类技能执行逻辑...");
            int proType = SkillArgs[0]; //掠夺的属性（取值）
            int attrType = SkillArgs[1]; //属性分量（增减）
            int pre = SkillArgs[2]; //掠夺千分比
            var toRoles = GetToRole(SkillArgs[3]);
            Targets.ForEach(target =>
            {
                // A target whose property cannot be read, or is zero or negative, is skipped and
                // reports no effect.
                var takeEffect = FightProperty.TryGetValue(target, proType, out float value) && value > 0;
                if (takeEffect)
                {
                    // For example, value 1000 and pre 200 give a rob of 200; with 4 recipients
                    // each gets 50.
                    float rob = value * pre / 1000f;
                    // The only difference between the target's call and the recipients' calls is
                    // the false and true flag.
                    FightProperty.TrySetValue(target, attrType, rob, false);
                    toRoles.ForEach(role => FightProperty.TrySetValue(role, attrType, rob / toRoles.Count, true));
                    FightDebug.Log($"{OwnerRole.Data.Rid}掠夺{target.Data.Rid}属性{proType}={rob}");
                }
                DoEffectSK(takeEffect, target);
            });
        }

        //--目标，0是自己，其他为队友
        private List<FightRole> GetToRole(int pRobTarget)
        {
            // Any nonzero value picks every role on the owner's side that is not dead, including
            // the owner.
            if (pRobTarget == 0)
            {
                return new List<FightRole>() { OwnerRole };
            }
            else
            {
                return OwnerRole.FightBase.Roles.FindAll(role => role.Data.Side == OwnerRole.Data.Side && !role.IsDead());
            }
        }
    }
}
