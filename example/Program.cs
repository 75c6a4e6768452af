// 控制台示例：代替游戏客户端/服务器（宿主，不在本仓库中）的部分。
// 它从 data/ 加载配置表，把一场战斗交给 TransferBase/FightBase，以 IFightScene 显示并完成每条指令，并读入玩家的选择。
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Text.Json.Serialization;
using cfg;
using GameProto;

namespace HotUpdateScripts.Example
{
    /// <summary>
    /// 宿主的场景：记录逻辑推送的指令，由 Program 的循环逐条显示并完成
    /// </summary>
    public class ConsoleScene : IFightScene
    {
        /// <summary>
        /// OnCmdRecord fills this queue and Play drains it, stopping when it is empty. A battle
        /// therefore keeps going only while completing one command leads the logic to record
        /// another.
        /// </summary>
        public readonly Queue<BattleCmd> Pending = new Queue<BattleCmd>();
        /// <summary>
        /// Set in Init and dereferenced in ShowScene, so Init has to come first.
        /// </summary>
        private TransferBase fight;

        public void Init(TransferBase fight, BattleInfo info)
        {
            this.fight = fight;
        }

        public void ShowScene()
        {
            // Starting the logic here rather than in Init means no command is produced before the
            // scene is shown.
            fight.StartLogic();
        }

        public void OnCmdRecord(BattleCmd cmd)
        {
            Pending.Enqueue(cmd);
        }
    }

    public static class Program
    {
        /// <summary>
        /// The string enum converter lets battle JSON give enum values such as BattleType as text,
        /// and makes Describe print names instead of numbers.
        /// </summary>
        private static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions
        {
            Converters = { new JsonStringEnumConverter() },
        };

        /// <summary>
        /// Returns 2 for a usage error, 1 when the skill check finds errors, and 0 otherwise,
        /// including after a battle plays out.
        /// </summary>
        public static int Main(string[] args)
        {
            bool verbose = Array.IndexOf(args, "-v") >= 0;
            // The first argument other than "-v" is the target, wherever "-v" appears: ["-v",
            // "b.json"] gives "b.json", while ["-v"] alone gives null and the usage message.
            string target = Array.Find(args, a => a != "-v");
            // Logic logs are dropped unless -v was given, while errors always go to standard
            // error.
            FightDebug.logAction = log => { if (verbose) Console.WriteLine($"    | {log}"); };
            FightDebug.errorAction = log => Console.Error.WriteLine($"[错误] {log}");
            if (target == null)
            {
                Console.Error.WriteLine("用法: Example [-v] <battle.json> | check");
                return 2;
            }
            // Tables load before either branch because both the skill check and the battle read
            // FightBase.GC.
            LoadTables(Path.Combine(AppContext.BaseDirectory, "data"));
            if (target == "check")
            {
                var errors = FightSkillCheck.AllSkillCheck();
                foreach (var error in errors)
                {
                    Console.WriteLine(error);
                }
                Console.WriteLine($"技能检查：{errors.Count} 个错误");
                return errors.Count == 0 ? 0 : 1;
            }
            Play(LoadBattle(target), Console.In, Console.Out);
            return 0;
        }

        public static void LoadTables(string dataDir)
        {
            // The loader maps a table name to a file under dataDir, so "skill_atk" reads
            // data/skill_atk.json; a missing file throws while Tables is being built.
            FightBase.GC = new Tables(file => File.ReadAllText(Path.Combine(dataDir, file + ".json")));
        }

        public static BattleInfo LoadBattle(string path)
        {
            return JsonSerializer.Deserialize<BattleInfo>(File.ReadAllText(path), JsonOptions);
        }

        /// <summary>
        /// 运行一场战斗到结束：显示并完成每条指令，在等待输入时读一行（空行自动，"技能id 目标rid" 手动，surrender 认输）
        /// </summary>
        public static TransferBase Play(BattleInfo info, TextReader input, TextWriter output)
        {
            var transfer = new TransferBase();
            var scene = new ConsoleScene();
            // Init must run before StartFight, and the scene collects whatever the logic records
            // into Pending for the loop below.
            transfer.Init(info, scene, new FightBase());
            transfer.StartFight();
            bool inputEnded = false;
            // Replaced at each ComStartAction, so Input always checks against the most recent
            // acting role's skills; the list is empty until the first such command.
            var skills = new List<ComSkillInfo>();
            while (scene.Pending.Count > 0)
            {
                var cmd = scene.Pending.Dequeue();
                var com = FightCmdUtil.PasreCmd(cmd);
                // Right-aligns the command index in five columns.
                output.WriteLine($"{cmd.index,5} {Describe(com)}");
                if (com is ComStartAction start)
                {
                    skills = start.skillInfo;
                }
                else if (com is ComWaitInputSkill wait)
                {
                    // inputEnded is passed along so that, once input runs out, every later wait is
                    // answered automatically without reading again.
                    inputEnded = Input(transfer, wait, skills, input, output, inputEnded);
                }
                else if (com is ComEndFight end)
                {
                    var state = transfer.GetStateInfo();
                    output.WriteLine($"战斗结束：胜方 {end.winSide}，回合 {end.totalRound}，红方阵亡 {end.RedDeath}，蓝方阵亡 {end.buleDeath}");
                    output.WriteLine($"战斗记录：输出指令 {state.outCmds.Count}，输入指令 {state.inputCmds.Count}");
                }
                // Each command is completed only after it is handled, so a wait's choice has
                // already gone through Input before the wait itself is completed.
                transfer.OnFightCmdCompleted(cmd);
            }
            return transfer;
        }

        /// <summary>
        /// Loops until the logic accepts a choice or the side surrenders, and returns the
        /// end-of-input flag for the next wait.
        /// </summary>
        private static bool Input(TransferBase transfer, ComWaitInputSkill wait, List<ComSkillInfo> skills, TextReader input, TextWriter output, bool inputEnded)
        {
            while (true)
            {
                string line = null;
                // After end of input, line stays null and becomes the empty string below, which
                // selects an automatic choice.
                if (!inputEnded)
                {
                    output.Write($"[第{wait.curRound}回合 {wait.side}方] 技能id 目标rid / 回车自动 / surrender > ");
                    line = input.ReadLine();
                    inputEnded = line == null;
                    output.WriteLine(line ?? "");
                }
                line = line?.Trim() ?? "";
                if (line == "surrender")
                {
                    // Surrender ends the wait without sending any command through OnFightCmdInput.
                    transfer.InitiativeFail(wait.side);
                    return inputEnded;
                }
                // An empty line sets auto and skips the parsing and checks below, leaving skillId
                // and target at 0.
                var choice = new ComWaitInputSkill { side = wait.side, curRound = wait.curRound, auto = line.Length == 0 };
                var parts = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                if (!choice.auto)
                {
                    // "1001 3" picks skill 1001 against target rid 3, while "1001" or "x 3" prints
                    // the format hint and prompts again.
                    if (parts.Length != 2 || !int.TryParse(parts[0], out var skillId) || !int.TryParse(parts[1], out var targetRid))
                    {
                        output.WriteLine("输入格式：技能id 目标rid");
                        continue;
                    }
                    choice.skillId = skillId;
                    choice.target = targetRid;
                    //界面只提供行动角色自己能放的技能：冷却中的不提供，沉默时只提供普攻
                    var skill = skills.Find(info => info.skillId == skillId);
                    // Rejects only ids that exist in SkillAtk at level 1 but are missing from the
                    // role's list; an id absent from the table is passed on for the logic to
                    // accept or refuse.
                    if (FightBase.GC.SkillAtk.Get(skillId, 1) != null && skill == null)
                    {
                        output.WriteLine($"角色没有技能 {skillId}");
                        continue;
                    }
                    // When skill is null the lifted comparison is false, so only a listed skill
                    // with cd above 0 is refused.
                    if (skill?.cd > 0)
                    {
                        output.WriteLine($"技能冷却中 {skillId}");
                        continue;
                    }
                    // skills[0] is treated as the normal attack, and the list cannot be empty here
                    // because skill was found in it. Silence is read from the logic's last acting
                    // role.
                    if (skill != null && skill != skills[0] && ((FightBase)transfer.Logic).LastActionRole.Data.BuffStore.HasBuffTypes.Contains(cfg.Game.BuffType.CantSkill))
                    {
                        output.WriteLine($"沉默中只能普攻 {skills[0].skillId}");
                        continue;
                    }
                }
                bool accepted = false;
                // accepted is read right after the call, so only a callback that runs during
                // OnFightCmdInput counts; otherwise the choice is reported as refused and the
                // prompt repeats.
                transfer.OnFightCmdInput(FightCmdUtil.GetBattleCmd(choice), res => accepted = res);
                if (accepted)
                {
                    return inputEnded;
                }
                output.WriteLine($"指令被拒绝：技能 {choice.skillId}");
            }
        }

        /// <summary>
        /// 一条指令一行：类型与字段，技能指令带上其子技能产生的指令
        /// </summary>
        public static string Describe(object com)
        {
            switch (com)
            {
                case ComInitFight init:
                    return $"ComInitFight wave={init.curWave} roles=[{string.Join(", ", init.roles.ConvertAll(r => $"{r.tid}:{r.heroID}"))}] entry={init.redEntryRid}/{init.buleEntryRid}";
                case ComCreateRoles create:
                    return $"ComCreateRoles side={create.side} roles=[{string.Join(", ", create.roles.ConvertAll(r => $"{r.tid}:{r.heroID}"))}]";
                case ComSkillAtk atk:
                    // Each child command from every ComSkillAfterAtk group adds an indented line,
                    // decoded and described recursively.
                    var lines = new List<string> { $"ComSkillAtk from={atk.from} skill={atk.skillid} target={atk.target} param={atk.param}" };
                    foreach (var after in atk.comList)
                    {
                        foreach (var child in after.comList)
                        {
                            lines.Add($"        -> {Describe(FightCmdUtil.PasreCmd(child))}");
                        }
                    }
                    return string.Join(Environment.NewLine, lines);
                default:
                    // Any other command prints its type name and its JSON body, using the shared
                    // options.
                    return $"{com.GetType().Name} {JsonSerializer.Serialize(com, JsonOptions)}";
            }
        }
    }
}
