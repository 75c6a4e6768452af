/*
 * Checks the config tables that TestBattle loads from the data folder. It reads sample rows from
 * several tables, confirms that FightSkillCheck.AllSkillCheck reports nothing for the shipped
 * skills, and confirms that it reports injected broken entries. The last test swaps the static
 * FightBase.GC for tables built from patched JSON and restores them in finally, because every test
 * reads that same static.
 */
using System.IO;
using cfg;
using cfg.Game;
using HotUpdateScripts;
using Xunit;

namespace HotUpdateScripts.Tests
{
    public class TablesTests
    {
        /// <summary>
        /// Load has an empty body; calling it only makes sure TestBattle's static constructor has
        /// loaded the tables before FightBase.GC is read.
        /// </summary>
        public TablesTests()
        {
            TestBattle.Load();
        }

        [Fact]
        public void TheShippedTablesLoadTheirRows()
        {
            var gc = FightBase.GC;

            Assert.Equal(CampType.Duty, gc.Hero.Get("H004").Race);
            Assert.Equal(3, gc.SkillAtk.Get(10002, 1).CD);
            // Skill 10002 has no level 2 row, so Get returns null instead of throwing.
            Assert.Null(gc.SkillAtk.Get(10002, 2));
            Assert.Equal(new[] { 20001 }, gc.SkillAtk.Get(10001, 1).ChildSkill.Id);
            Assert.Equal(SkillEffectType.Immobility, gc.SkillAfteratk.GetOrDefault(20012).Type);
            Assert.Equal((BuffType)31, gc.SkillBuff.Get(30001).BuffType);
            Assert.Equal(new[] { BuffType.Haste }, gc.SkillBuff.Get(30015).CoexistCheckArgu);
            Assert.Equal("ReplaceSkill", gc.SkillPassive.GetOrDefault(40004).Type);
            Assert.Equal(FightEventType.FightEnd, gc.FightGlobalEvent.Get(15).When);
            // Id 39999 is not in the buff table, so GetOrDefault yields null.
            Assert.Null(gc.SkillBuff.GetOrDefault(39999));
        }

        [Fact]
        public void TheShippedSkillsPassTheCheck()
        {
            Assert.Empty(FightSkillCheck.AllSkillCheck());
        }

        [Fact]
        public void TheCheckNamesEachBrokenEntry()
        {
            var shipped = FightBase.GC;
            string data = Path.Combine(System.AppContext.BaseDirectory, "data");
            // Read is the loader handed to Tables. It returns each table's JSON by file name and
            // patches two of them by replacing the array's closing "\n]".
            string Read(string file)
            {
                var text = File.ReadAllText(Path.Combine(data, file + ".json"));
                // Appends three main skills: 10998 points at child 29998, which exists nowhere;
                // 10999 points at child 29999, added below; 10997 has an empty ChildSkill list.
                if (file == "skill_atk")
                    text = text.Replace("\n]", ",\n{ \"Id\": 10998, \"Level\": 1, \"Type\": 1, \"Target\": 2, \"Act\": \"a\", \"ChildSkill\": { \"Id\": [29998] } }," +
                        "\n{ \"Id\": 10999, \"Level\": 1, \"Type\": 1, \"Target\": 2, \"Act\": \"a\", \"ChildSkill\": { \"Id\": [29999] } }," +
                        "\n{ \"Id\": 10997, \"Level\": 1, \"Type\": 1, \"Target\": 2, \"Act\": \"a\", \"ChildSkill\": { \"Id\": [] } }\n]");
                // Adds after-skill 29999 as a Buff effect, so main skill 10999 resolves its child
                // but fails the AddBuff argument check.
                if (file == "skill_afteratk")
                    text = text.Replace("\n]", ",\n{ \"Id\": 29999, \"Type\": \"Buff\", \"Argu\": [30001, 1000, 1], \"From\": 4 }\n]");
                return text;
            }
            try
            {
                FightBase.GC = new Tables(Read);

                var errors = FightSkillCheck.AllSkillCheck();

                // The shipped skills add no errors, so exactly the three injected ones appear, in
                // the order they were appended.
                Assert.Equal(3, errors.Count);
                Assert.StartsWith("主技能ID=10998:", errors[0]);
                Assert.Contains("子技能29998配置不存在", errors[0]);
                Assert.StartsWith("主技能ID=10999:", errors[1]);
                Assert.Contains("ID=29999,AddBuff类型参数", errors[1]);
                Assert.Equal("主技能ID=10997:ChildSkill不能为空", errors[2]);
            }
            finally
            {
                // Restores the shipped tables so later tests do not see the patched data.
                FightBase.GC = shipped;
            }
        }
    }
}
