/*
 * Passes fight commands from the logic to the scene one at a time and records them. OnFightCmdOut
 * numbers each outgoing command and queues it. If no command is current, the next one is pushed to
 * the scene at once. OnFightCmdCompleted archives the current command and pushes the next one.
 * Player input is accepted only while the pushed command is ComWaitInputSkill, and the logic
 * validates it. Init must run first, since it sets Scene and Logic.
 */
using GameProto;
using System.Collections.Generic;

namespace HotUpdateScripts
{
    public class TransferBase
    {
        public IFightLogic Logic { get; protected set; }
        public IFightScene Scene { get; protected set; }

        public BattleInfo BattleInfo;

        /// <summary>
        /// Command the scene is playing; null means the scene is idle.
        /// </summary>
        protected BattleCmd currentCmd;

        /// <summary>
        /// 输出战斗数据
        /// </summary>
        protected List<BattleCmd> outCmds = new List<BattleCmd>() { };

        /// <summary>
        /// 输入战斗指令
        /// </summary>
        protected List<BattleCmd> inputCmds = new List<BattleCmd>() { };

        protected Queue<BattleCmd> cacheCmds = new Queue<BattleCmd>();

        /// <summary>
        /// Sequence number stamped on each outgoing command, starting at 1.
        /// </summary>
        uint index = 1;

        public void OnFightCmdOut(BattleCmd cmd)
        {
            cmd.index = index++;
            cacheCmds.Enqueue(cmd);
            // When the scene is idle the queue was empty, so the command just queued is pushed at
            // once.
            if (currentCmd == null)
            {
                PushCmd();
            }
        }

        protected virtual void OnPushFightCmd(BattleCmd cmd)
        {
            // A push that is not ComWaitInputSkill clears WaitInput, so input is only accepted
            // while a wait-input command is current.
            WaitInput = cmd.cmdtype == nameof(ComWaitInputSkill);
            Scene.OnCmdRecord(cmd);
        }

        /// <summary>
        /// 完成回调
        /// </summary>
        /// <param name="cmd"></param>
        public virtual void OnFightCmdCompleted(BattleCmd cmd)
        {
            // Only the type is compared, not the index, so any completion of the same type is
            // accepted.
            if ((currentCmd == null) || (cmd.cmdtype != currentCmd.cmdtype))
            {
                FightDebug.Error("完成指令类型不对");
                return;
            }
            // Completed commands are appended in the order they were played.
            outCmds.Add(currentCmd);
            if (cacheCmds.Count == 0)
            {
                currentCmd = null;
            }
            else
            {
                PushCmd();
            }
        }

        bool WaitInput = false;
        public void OnFightCmdInput(BattleCmd cmd, System.Action<bool> cb)
        {
            // When no input is awaited, the call returns without invoking cb.
            if (!WaitInput) return;
            Logic.CheckInputCmd(cmd, (bool res) =>
            {
                // cb runs before any state changes. On success only ComWaitInputSkill is recorded,
                // and WaitInput is cleared, so a second input is ignored until the next wait-input
                // push.
                cb(res);
                if (cmd.cmdtype == nameof(ComWaitInputSkill))
                {
                    FightDebug.Log($"指令：{cmd.cmdtype}验证{res}");
                }
                if (res)
                {
                    if (cmd.cmdtype == nameof(ComWaitInputSkill))
                    {
                        inputCmds.Add(cmd);
                    }
                    WaitInput = false;
                    Logic.OnViewInputCmd(cmd);
                }
            });
        }

        protected void PushCmd()
        {
            // Dequeue throws on an empty queue; both callers check for pending commands first.
            currentCmd = cacheCmds.Dequeue();
            OnPushFightCmd(currentCmd);
        }

        /// <summary>
        /// 当前指令完成表现时
        /// </summary>
        /// <param name="cmd"></param>
        protected virtual void OnViewFightCmdEnd(BattleCmd cmd)
        {
            // currentCmd is archived, not the cmd passed in; cmd goes to inputCmds only when it is
            // a wait-input command.
            outCmds.Add(currentCmd);
            if (cmd.cmdtype == nameof(ComWaitInputSkill))
            {
                inputCmds.Add(cmd);
            }
            Logic.OnViewInputCmd(cmd);
        }

        public void InitiativeFail(int side)
        {
            Logic.InitiativeFail(side);
        }

        public void Init(BattleInfo info, IFightScene scene, IFightLogic logic)
        {
            BattleInfo = info;
            Scene = scene;
            Logic = logic;
            // The scene is initialized before the logic, and both receive this instance.
            Scene.Init(this, info);
            logic.Init(this, info);
        }

        /// <summary>
        /// 开启战斗
        /// </summary>
        public void StartFight(bool showScene = true)
        {
            // When showScene is false, the logic starts at once without showing the scene.
            if (showScene)
                Scene.ShowScene();
            else
                StartLogic();
        }

        public bool Started = false;
        /// <summary>
        /// 开启逻辑
        /// </summary>
        public void StartLogic()
        {
            // The Started flag makes Logic.Start run at most once.
            if (Started) return;
            Started = true;
            Logic.Start();
        }

        /// <summary>
        /// 战斗逻辑数据
        /// </summary>
        /// <returns></returns>
        public BattleStateInfo GetStateInfo()
        {
            // Commands are listed in output order: completed, then current, then queued. Example:
            // 1 and 2 done, 3 playing, 4 and 5 queued gives 1 to 5.
            BattleStateInfo state = new BattleStateInfo();
            state.info = BattleInfo;
            state.outCmds.AddRange(outCmds);
            if (currentCmd != null) state.outCmds.Add(currentCmd);
            state.outCmds.AddRange(cacheCmds);
            state.inputCmds.AddRange(inputCmds);
            return state;
        }
    }
}
