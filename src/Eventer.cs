/*
 * Keeps the listener list for one event type. Each On overload creates a T, initialises it through
 * the matching EventChecker.Init and appends it; Off removes it by reference, and subclasses' Emit
 * methods reach every listener through ForEach.
 */
using System;
using System.Collections.Generic;

namespace HotUpdateScripts
{
    public class Eventer<T> where T : EventChecker, new()
    {
        List<T> listExist = new List<T>();
        /// <summary>
        /// 自定义事件
        /// </summary>
        /// <returns></returns>
        public T On(Action<EventChecker, ISkill> customHandler)
        {
            var eventChecker = new T();
            eventChecker.Init(customHandler);
            listExist.Add(eventChecker);
            return eventChecker;
        }
        //监听事件
        public T On(cfg.Game.FightGlobalEventData cfg, Action<ISkill> handler)
        {
            var eventChecker = new T();
            eventChecker.Init(cfg, handler);
            listExist.Add(eventChecker);
            return eventChecker;
        }
        //监听角色被动
        public T On(cfg.Game.SkillPassiveData cfg, Func<bool> preEmitCheck, Action<ISkill> handler, FightRole role)
        {
            var eventChecker = new T();
            eventChecker.Init(cfg, preEmitCheck, handler, role);
            listExist.Add(eventChecker);
            return eventChecker;
        }

        public void Off(EventChecker handler)
        {
            // handler as T yields null for a checker of another type, so Remove fails and only the
            // error is logged.
            if (!listExist.Remove(handler as T))
            {
                FightDebug.Error("移除事件失败, 事件列表中不存在该事件, EvntId: " + this.GetType().Name);
            }
        }

        //执行事件
        protected void ForEach(Action<T> action)
        {
            // 需要遍历副本数据,防止遍历过程中,添加或删除元素导致异常
            List<T> listTemp = new List<T>();
            // Listeners added during an emit wait for the next emit, and ones removed mid-emit
            // still receive this call.
            listTemp.AddRange(listExist);

            foreach (T t in listTemp)
            {
                action(t);
            }
        }
    }
}
