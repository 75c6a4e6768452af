/*
 * Holds one FightEventEntity per global event id for a fight. The constructor always creates event
 * 15. InitEvents adds configured ids, skipping 0 and duplicates, and Clear unregisters every
 * entity.
 */
using System.Collections.Generic;

namespace HotUpdateScripts
{
    public class FightGlobalEventMgr
    {
        public FightBase FightBase;
        private Dictionary<int, FightEventEntity> EventDic = new Dictionary<int, FightEventEntity>();

        public FightGlobalEventMgr(FightBase fightBase)
        {
            FightBase = fightBase;
            // Created on every construction, so a later 15 in InitEvents is skipped as a
            // duplicate.
            EventDic.Add(15, new FightEventEntity(FightBase.GC.FightGlobalEvent.Get(15), this));
        }

        public void InitEvents(List<int> events)
        {
            foreach (var item in events)
            {
                // Id 0 is skipped, and an id already present is not registered a second time.
                if (item == 0 || EventDic.ContainsKey(item)) continue;
                var config = FightBase.GC.FightGlobalEvent.Get(item);
                EventDic.Add(item, new FightEventEntity(config, this));
            }
        }

        public void Clear()
        {
            foreach (var item in EventDic)
            {
                // Each entity must unregister its checker before the map is emptied, or it would
                // stay registered with the Eventer.
                item.Value.Clear();
            }
            EventDic.Clear();
        }
    }
}
