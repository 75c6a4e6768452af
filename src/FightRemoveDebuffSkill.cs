/*
 * Removes matching buffs from each target, each by a chance roll. SkillArgs are [0] match by
 * effect (0) or by id (any other value), [1] the value to match, [2] a per-target cap (-1 for no
 * cap), and [3] the per-mille chance.
 */
using cfg.Game;

namespace HotUpdateScripts
{
    /// <summary>
    /// 铲除debuff类技能
    /// </summary>
    class FightRemoveDebuffSkill : FightAfterSkill
    {

        public FightRemoveDebuffSkill(FightRole role, SkillAfteratkData skillConf) : base(role, skillConf)
        {
        }

        protected override void DoLogic()
        {
            FightDebug.Log($"RemoveDebuff类技能执行逻辑...");
            int type = SkillArgs[0];
            int value = SkillArgs[1];
            int cnt = SkillArgs[2];
            int prob = SkillArgs[3];
            Targets.ForEach(target =>
            {
                // The cap starts over for every target.
                int leftCnt = cnt;
                var takeEffect = false;
                target.Data.BuffStore.ForEach(buff =>
                {
                    var b = type == 0 ? (buff.BuffConf.Effect == value) : (buff.BuffConf.Id == value);
                    // The pre and end remove events fire for every matching buff still within the
                    // cap, whether or not it is removed.
                    if ((cnt == -1 || leftCnt > 0) && b)
                    {
                        var pr = false;
                        OwnerRole.FightBase.Eventer.OnPreRemoveBuff.Emit(OwnerRole, target, buff.BuffConf.Id, AfterSkillConf.Id, this);
                        // Only buffs whose config has RemoveType set get a roll. A failed roll or
                        // a non-removable buff does not use up the cap.
                        if (buff.BuffConf.RemoveType && Rand(prob))
                        {
                            FightDebug.Log($"成功净化buff{buff.BuffConf.Id}");
                            buff.End(this);
                            leftCnt--;
                            takeEffect = true;
                            pr=true;
                        }
                        // pr tells listeners whether this buff actually came off.
                        OwnerRole.FightBase.Eventer.OnRemoveBuffEnd.Emit(OwnerRole, target, buff.BuffConf.Id,pr,AfterSkillConf.Id,buff.EffectNum, this);
                    }
                  
                });
                DoEffectSK(takeEffect,target);
            });
        }


        private bool Rand(int prob)
        {
            // The roll must be strictly below prob, so prob 300 passes on rolls under 300.
            return OwnerRole.FightBase.Rand(1, 1000) < prob;
        }
    }
}
