/*
 * Runs one configured global fight event. On construction it registers a checker with the fight's
 * Eventer and picks an action from the config's Execution value. Each trigger of the checker
 * increments SucceedCount, then runs the action. When the count reaches Count, the entity either
 * resets to loop (LoopTime 1) or unregisters itself. The teach-task action reports every trigger
 * with the running count. The other actions act only on the trigger that reaches Count.
 */
using cfg.Game;
using GameProto;
using System;
using System.Collections.Generic;

namespace HotUpdateScripts
{
    class FightEventEntity
    {
        protected FightGlobalEventData EventConf;
        FightGlobalEventMgr EventMgr;
        EventChecker Checker;
        /// <summary>
        /// Number of triggers since creation or since the last loop reset.
        /// </summary>
        public int SucceedCount { get; private set; }

        protected Action<ISkill> Execution;

        public FightEventEntity(FightGlobalEventData teachTask, FightGlobalEventMgr mgr)
        {
            EventMgr = mgr;
            EventConf = teachTask;
            // The handle returned by Register is kept so Clear can pass it to UnRegister.
            Checker = mgr.FightBase.Eventer.Register(teachTask, OnEvent);
            // Must follow the EventConf assignment, because InitExecution reads
            // EventConf.Execution.
            InitExecution();
        }

        void OnEvent(ISkill log)
        {
            // The count is raised before the action runs, so actions see this trigger included.
            // Example: with Count 3, the third trigger sees SucceedCount 3, runs the full action,
            // then resets or clears.
            SucceedCount++;
            if (Execution != null)
            {
                Execution.Invoke(log);
            }
            // This tests equality. If Count is zero or negative, the count never matches it, so
            // the event neither loops nor unregisters.
            if (SucceedCount == EventConf.Count)
            {
                FightDebug.Log($"事件完成{EventConf.Id}已经完成");
                // LoopTime 1 restarts counting so the event repeats; any other value unregisters
                // the checker and the event ends.
                if (EventConf.LoopTime == 1)
                {
                    SucceedCount = 0;
                }
                else
                {
                    Clear();
                }
            }
        }

        void InitExecution()
        {
            Execution = null;
            // An Execution value with no case leaves Execution null, and triggers are then only
            // counted.
            switch (EventConf.Execution)
            {
                case (int)EventTypeEnum.触发教学任务:
                    {
                        Execution = ExecuteTeachTask;
                        break;
                    }
                case (int)EventTypeEnum.添加全局Buff:
                    {
                        Execution = ExecuteAfterSkill;
                        break;
                    }
                case (int)EventTypeEnum.触发剧情:
                    {
                        Execution = ExecuteStory;
                        break;
                    }
                case (int)EventTypeEnum.援能角色登场:
                    {
                        Execution = ExecuteAssistRoleEnter;
                        break;
                    }
                case (int)EventTypeEnum.引导:
                    {
                        Execution = ExecuteGuide;
                        break;
                    }
            }
        }

        public void Clear()
        {
            if (Checker != null)
            {
                EventMgr.FightBase.Eventer.UnRegister(Checker);
                Checker = null;
            }
        }

        void ExecuteTeachTask(ISkill log)
        {
            ComTeachTask cmd = new ComTeachTask();
            cmd.id = EventConf.Id;
            cmd.count = SucceedCount;
            EventMgr.FightBase.SendCmd(cmd);
        }

        void ExecuteAfterSkill(ISkill log)
        {
            if (SucceedCount != EventConf.Count) return;
            // Args layout: [0] side, where 0 matches any side; [1] hero id, where "0" matches any
            // hero; [2] after-attack level; an optional [3] effect name. int.Parse throws on text
            // that is not a number.
            int side = int.Parse(EventConf.Args[0]);
            string heroId = EventConf.Args[1];
            int afterLv = int.Parse(EventConf.Args[2]);

            // FindAll returns an empty list rather than null when nothing matches.
            List<FightRole> roles = EventMgr.FightBase.Roles.FindAll((o) => (side == 0 || o.Data.Side == side) && (heroId == "0" || o.Data.HeroID == heroId));
            if (roles == null || roles.Count == 0)
            {
                FightDebug.Error($"事件配置{EventConf.Id},配置参数不对没有找到该英雄side={side}，heroId={heroId}");
                return;
            }
            foreach (var item in roles)
            {
                var afterSkill = item.GetAfterAtk(afterLv);
                // This returns from the whole method, so the remaining roles and the effect
                // command are skipped once one role lacks the skill.
                if (afterSkill == null) return;
                FightDebug.Log($"{item.Data.Rid}添加全局buff");
                afterSkill.Emit(null);
            }
            if (EventConf.Args.Count >= 4)
            {
                string effectName = EventConf.Args[3];
                ComPlayEffect playEffect = new ComPlayEffect();
                playEffect.effectName = effectName;
                playEffect.side = side;
                EventMgr.FightBase.SendCmd(playEffect);
            }

        }

        void ExecuteStory(ISkill log)
        {
            if (SucceedCount != EventConf.Count) return;
            ComStory comStory = new ComStory();
            comStory.id = EventConf.Id;
            comStory.storyId = int.Parse(EventConf.Args[0]);
            EventMgr.FightBase.SendCmd(comStory);
        }

        void ExecuteAssistRoleEnter(ISkill log)
        {
            if (SucceedCount != EventConf.Count) return;
            ComCreateRoles createRolesCmd = new ComCreateRoles();
            // Assist roles are always created on side 1.
            createRolesCmd.side = 1;
            createRolesCmd.playType = EventMgr.FightBase.PlayType;
            createRolesCmd.roles = new List<BattleRole>();

            var list = EventMgr.FightBase.OwnBackup;
            List<FightRoleData> tmpRoles = new List<FightRoleData>();
            // Each backup BattleRole is converted to role data, wrapped in a new FightRole added
            // to the fight, and listed in the command unchanged.
            foreach (var item in list)
            {
                FightRole tmpRole = new FightRole();
                var data = FightBase.BattleRoleToRoleData(item, 0, 1, EventMgr.FightBase.PlayType);
                tmpRoles.Add(data);
                tmpRole.Initialize(data);
                EventMgr.FightBase.AddRole(tmpRole);
                createRolesCmd.roles.Add(item);
            }
            EventMgr.FightBase.SendCmd(createRolesCmd);
            // CreateRolesInit runs after the create command is sent, with the data of all the
            // roles just added.
            EventMgr.FightBase.CreateRolesInit(tmpRoles);
        }

        void ExecuteGuide(ISkill log)
        {
            if (SucceedCount != EventConf.Count) return;
            ComGuide comGuide = new ComGuide();
            comGuide.id = EventConf.Id;
            comGuide.guideId = int.Parse(EventConf.Args[0]);
            EventMgr.FightBase.SendCmd(comGuide);
        }
    }
}
