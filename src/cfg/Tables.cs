/*
 * Builds the config tables from JSON text supplied by a caller's loader and indexes each table by
 * key. The constructor loads six tables in a fixed order, and the first exception stops
 * construction. Each list becomes a Table keyed by a row selector; the skill_atk list becomes a
 * TbSkillAtk keyed by (Id, Level). Enum columns are read by name through the shared converter.
 */
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;
using cfg.Game;

namespace cfg
{
    /// <summary>
    /// 配置表（原游戏由表格生成），每张表从 loader 取得其数据（JSON 数组）
    /// </summary>
    public sealed class Tables
    {
        /// <summary>
        /// Keyed by HeroData.Id, a string; the other tables use int ids or, for SkillAtk, an (id,
        /// level) pair.
        /// </summary>
        public Table<string, HeroData> Hero { get; }
        public TbSkillAtk SkillAtk { get; }
        public Table<int, SkillAfteratkData> SkillAfteratk { get; }
        public Table<int, SkillBuffData> SkillBuff { get; }
        public Table<int, SkillPassiveData> SkillPassive { get; }
        public Table<int, FightGlobalEventData> FightGlobalEvent { get; }

        private static readonly JsonSerializerOptions Options = new JsonSerializerOptions
        {
            Converters = { new JsonStringEnumConverter() },
        };

        /// <summary>
        /// The loader receives a bare table name such as "hero" and must return a JSON array of
        /// rows.
        /// </summary>
        public Tables(Func<string, string> loader)
        {
            Hero = new Table<string, HeroData>(Load<HeroData>(loader, "hero"), row => row.Id);
            SkillAtk = new TbSkillAtk(Load<SkillAtkData>(loader, "skill_atk"));
            SkillAfteratk = new Table<int, SkillAfteratkData>(Load<SkillAfteratkData>(loader, "skill_afteratk"), row => row.Id);
            SkillBuff = new Table<int, SkillBuffData>(Load<SkillBuffData>(loader, "skill_buff"), row => row.Id);
            SkillPassive = new Table<int, SkillPassiveData>(Load<SkillPassiveData>(loader, "skill_passive"), row => row.Id);
            FightGlobalEvent = new Table<int, FightGlobalEventData>(Load<FightGlobalEventData>(loader, "fight_global_event"), row => row.Id);
        }

        private static List<T> Load<T>(Func<string, string> loader, string file)
        {
            return JsonSerializer.Deserialize<List<T>>(loader(file), Options);
        }
    }

    public class Table<TKey, TRow> where TRow : class
    {
        private readonly Dictionary<TKey, TRow> dataMap = new Dictionary<TKey, TRow>();

        /// <summary>
        /// DataList is the same list that was passed in, so it keeps file order and includes every
        /// row.
        /// </summary>
        public List<TRow> DataList { get; }

        public Table(List<TRow> rows, Func<TRow, TKey> key)
        {
            DataList = rows;
            foreach (var row in rows)
            {
                // Dictionary.Add throws ArgumentException on a repeated key, so one duplicate id
                // makes the whole Tables construction fail.
                dataMap.Add(key(row), row);
            }
        }

        public TRow Get(TKey key)
        {
            // Throws KeyNotFoundException for an absent key; use GetOrDefault to get null instead.
            return dataMap[key];
        }

        public TRow GetOrDefault(TKey key)
        {
            return dataMap.TryGetValue(key, out var row) ? row : null;
        }
    }

    /// <summary>
    /// 主技能表，以（技能id，等级）为键，不存在时返回 null
    /// </summary>
    public class TbSkillAtk : Table<(int, int), SkillAtkData>
    {
        /// <summary>
        /// Each row is keyed by the tuple (Id, Level).
        /// </summary>
        public TbSkillAtk(List<SkillAtkData> rows) : base(rows, row => (row.Id, row.Level))
        {
        }

        /// <summary>
        /// This overload returns null for a missing pair, while the inherited Get((id, lv)) throws.
        /// For example, Get(1001, 1) is null when skill 1001 has no level-1 row.
        /// </summary>
        public SkillAtkData Get(int id, int lv)
        {
            return GetOrDefault((id, lv));
        }
    }
}
