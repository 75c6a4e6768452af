/*
 * Lengthens or shortens matching buffs on each target. args[0] chooses matching by effect (1) or
 * by id (2), args[1] is the signed change in rounds, and every later arg is an effect or id to
 * match. A target counts as affected when at least one of its buffs matched.
 */
using System;
using System.Collections.Generic;
using cfg.Game;

namespace HotUpdateScripts
{
    /// <summary>
    /// 增加buffCD类
    /// </summary>
    class FightBuffCDSkill : FightAfterSkill
    {

        public FightBuffCDSkill(FightRole role, SkillAfteratkData skillConf) : base(role, skillConf)
        {
        }

        protected override void DoLogic()
        {
            FightDebug.Log($"BuffCD类技能执行逻辑...");
            var args = SkillArgs;
            var type = args[0];
            var round = args[1];
            var types = new List<int>();
            for (int i = 2; i < args.Count; i++)
            {
                types.Add(args[i]);
            }

            Targets.ForEach(target =>
            {
                var takeEffect = false;
                target.Data.BuffStore.ForEach(buff =>
                {
                    // A type other than 1 or 2 matches nothing, so takeEffect stays false.
                    if ((type == 1 && types.Contains(buff.BuffConf.Effect)) || (type == 2 && types.Contains(buff.BuffConf.Id)))
                    {
                        // A negative round is made positive for MinusDuration, so -2 removes 2
                        // rounds. A round of 0 goes to MinusDuration(0) and still marks the target
                        // as affected.
                        if (round > 0)
                        {
                            buff.AddDuration(round);
                        }
                        else
                        {
                            buff.MinusDuration(round*-1);
                        }
                        takeEffect = true;
                    }
                });
                DoEffectSK(takeEffect,target);
            });
        }

    }
}
