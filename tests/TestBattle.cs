/*
 * Shared test harness. A static constructor silences FightDebug output and loads the data tables
 * once per process. Role and Info build battle input, Play runs a whole battle through
 * Program.Play with scripted input and flattens the commands, and Start stops at the first
 * skill-input wait so state can be inspected. The assembly attribute runs tests one at a time
 * because the tables live in the static FightBase.GC, which one test replaces temporarily.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GameProto;
using HotUpdateScripts;
using HotUpdateScripts.Example;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace HotUpdateScripts.Tests
{
    /// <summary>
    /// 测试用战斗：从 data/ 加载配置表，像示例程序一样运行战斗并展开指令
    /// </summary>
    static class TestBattle
    {
        static TestBattle()
        {
            // Empty delegates drop log and error messages so they do not reach test output.
            FightDebug.logAction = log => { };
            FightDebug.errorAction = log => { };
            Program.LoadTables(Path.Combine(AppContext.BaseDirectory, "data"));
        }

        /// <summary>
        /// Calling this empty method forces the static constructor to run before anything reads the
        /// tables.
        /// </summary>
        public static void Load()
        {
        }

        /// <summary>
        /// 不受随机影响的角色：无暴击、失手与会心
        /// </summary>
        public static BattleRole Role(int tid, string hero, int speed, params int[] skills)
        {
            // pos is tid % 10, so ids 1 and 11 both take position 1, one on each side, and ids 2
            // and 12 take position 2.
            return new BattleRole
            {
                heroID = hero,
                oid = $"o{tid}",
                tid = tid,
                pos = tid % 10,
                lv = 1,
                currhp = 20000,
                property = new Dictionary<string, int>
                {
                    { "hp", 20000 }, { "atk", 1000 }, { "def", 300 }, { "speed", speed },
                    { "cridam", 1500 }, { "losthold", -150 }, { "understand", -150 },
                },
                normalSkill = skills.Select(id => new BattleSkill { skillID = id, skillLv = 1 }).ToList(),
            };
        }

        public static BattleInfo Info(List<BattleRole> red, params List<BattleRole>[] blueWaves)
        {
            var info = new BattleInfo { id = "test", btype = BattleType.Normal, ptype = 1 };
            info.redflist.Add(new DBBattleFormt { leadpos = -1, team = red });
            // Each params list becomes one blue wave, in the order given.
            foreach (var wave in blueWaves)
            {
                info.buleflist.Add(new DBBattleFormt { leadpos = -1, team = wave });
            }
            return info;
        }

        public static BattleInfo LoadExample()
        {
            return Program.LoadBattle(Path.Combine(AppContext.BaseDirectory, "battle.json"));
        }

        /// <summary>
        /// 以给定输入运行到结束，返回展开后的指令（技能指令之后紧跟其子技能的指令）
        /// </summary>
        public static List<object> Play(BattleInfo info, string input = "", StringWriter output = null)
        {
            Play(info, input, out var cmds, output);
            return cmds;
        }

        public static TransferBase Play(BattleInfo info, string input, out List<object> cmds, StringWriter output = null)
        {
            // Ensures the tables are loaded. When no writer is passed, output goes to a
            // StringWriter that is thrown away.
            Load();
            var transfer = Program.Play(info, new StringReader(input), output ?? new StringWriter());
            cmds = Flatten(transfer.GetStateInfo().outCmds);
            return transfer;
        }

        /// <summary>
        /// Parses each command with PasreCmd. After each ComSkillAtk it recursively inserts the
        /// commands of its after-skills, depth first. For example, an attack A whose after-skills
        /// emit B and C gives A, B, C before the next top-level command.
        /// </summary>
        public static List<object> Flatten(IEnumerable<BattleCmd> cmds)
        {
            var list = new List<object>();
            foreach (var cmd in cmds)
            {
                var com = FightCmdUtil.PasreCmd(cmd);
                list.Add(com);
                if (com is ComSkillAtk atk)
                {
                    list.AddRange(Flatten(atk.comList.SelectMany(after => after.comList)));
                }
            }
            return list;
        }

        /// <summary>
        /// 开始战斗并停在第一次等待输入，供检查角色状态
        /// </summary>
        public static (TransferBase transfer, FightBase fight, ConsoleScene scene) Start(BattleInfo info)
        {
            Load();
            var transfer = new TransferBase();
            var scene = new ConsoleScene();
            var fight = new FightBase();
            transfer.Init(info, scene, fight);
            transfer.StartFight();
            // Feeds each pending command back as completed, which can queue more commands. It
            // stops when the queue is empty or a ComWaitInputSkill is at its head; that wait is
            // left in the queue.
            while (scene.Pending.Count > 0 && scene.Pending.Peek().cmdtype != nameof(ComWaitInputSkill))
            {
                transfer.OnFightCmdCompleted(scene.Pending.Dequeue());
            }
            return (transfer, fight, scene);
        }

        public static FightRole Find(FightBase fight, int rid)
        {
            return fight.Roles.Find(r => r.Data.Rid == rid);
        }
    }
}
