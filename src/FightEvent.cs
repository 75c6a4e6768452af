/*
 * Event bus whose listeners are keyed by a Type, a string or an int. FightEvent<T> keeps two maps
 * from key to a multicast delegate: one for persistent listeners and one for one-shot listeners.
 * Emit runs the persistent delegate for a key first, then the one-shot delegate, which it then
 * drops. The non-generic FightEvent holds one bus per key kind and routes each overload to it.
 * Typed events are keyed by the generic argument, and string and int events hand their arguments
 * to the listener as a single object[].
 */
using System;
using System.Collections.Generic;

namespace HotUpdateScripts {

    /// <summary>
    /// 回合制风格的事件模块
    /// 注意：
    /// <para>事件触发和监听分开发生在两个不同类，请用const或自由类型str or num来定义事件名   //类方式的会清除事件</para>
    /// <para>兼容源自unity工具引擎输出的类型（通过类型监听事件）</para>
    /// <para>兼容源自mvc架构中的工具（通过数值监听事件）</para>
    /// <para>兼容源自娱乐向的工具（通过字符串监听事件）</para>
    /// </summary>
    public class FightEvent<T>
    {
        /// <summary>
        /// 事件缓冲区
        /// </summary>
        protected Dictionary<T, Delegate> _EventList = new Dictionary<T, Delegate>();

        /// <summary>
        /// 一次性事件缓冲区
        /// </summary>
        protected Dictionary<T, Delegate> _OnceEventList = new Dictionary<T, Delegate>();


        /// <summary>
        /// 广播事件
        /// 事件触发时在这里可以接受到
        /// </summary>
        /// <param name="key">事件</param>
        /// <param name="args">参数</param>
        public void Emit(T key, params object[] args)
        {
            if (_EventList.ContainsKey(key))
            {
                if (_EventList.TryGetValue(key, out Delegate _event))
                {
                    // DynamicInvoke passes args as the parameter list of the stored delegate.
                    // Their count and types must match the callback's signature, or the call
                    // throws.
                    _event?.DynamicInvoke(args);
                }
            }

            // For the same key, one-shot listeners run after the persistent ones.
            if (_OnceEventList.ContainsKey(key))
            {
                if (_OnceEventList.TryGetValue(key, out Delegate _event))
                {
                    if (_event != null)
                    {
                        _event.DynamicInvoke(args);
                        // The key is removed only after every one-shot listener has run. If a
                        // listener throws, the entry stays. A listener that calls Once for the
                        // same key while these run is joined to the entry and dropped together
                        // with it.
                        _OnceEventList.Remove(key);
                    }
                }
            }
        }


        /// <summary>
        /// 监听事件
        /// 可在任意区域监听事件，并自行处理
        /// </summary>
        /// <param name="key">事件</param>
        /// <param name="callback">回调函数</param>
        public void On(T key, Delegate callback)
        {
            // Callbacks for one key are merged with Delegate.Combine and run in the order added.
            // Combining delegates of different types throws ArgumentException. The same callback
            // added twice runs twice.
            if (_EventList.ContainsKey(key))
            {
                if (_EventList.TryGetValue(key, out Delegate _event))
                {
                    if (_event != null)
                    {
                        _event = Delegate.Combine(_event, callback);
                    }
                    else
                    {
                        _event = callback;
                    }

                    // Removing the key and adding it again stores the combined delegate; this has
                    // the same effect as assigning through the indexer.
                    _EventList.Remove(key);
                    _EventList.Add(key, _event);
                }
            }
            else
            {
                _EventList.Add(key, callback);
            }
        }

        /// <summary>
        /// 监听一次性事件
        /// 监听一次，完事触发后即结束，不会一直监听
        /// </summary>
        /// <param name="key">事件</param>
        /// <param name="callback">回调函数</param>
        public void Once(T key, Delegate callback)
        {
            // Same merge rules as On, applied to the one-shot map.
            if (_OnceEventList.ContainsKey(key))
            {
                if (_OnceEventList.TryGetValue(key, out Delegate _event))
                {
                    if (_event != null)
                    {
                        _event = Delegate.Combine(_event, callback);
                    }
                    else
                    {
                        _event = callback;
                    }

                    _OnceEventList.Remove(key);
                    _OnceEventList.Add(key, _event);
                }
            }
            else
            {
                _OnceEventList.Add(key, callback);
            }
        }

        /// <summary>
        /// 取消监听
        /// </summary>
        /// <param name="key">事件</param>
        /// <param name="callback">回调函数</param>
        public void Off(T key, Delegate callback)
        {
            if (_EventList.ContainsKey(key))
            {
                if (_EventList.TryGetValue(key, out Delegate _events) && null != _events)
                {
                    // Delegate.Remove takes out the last occurrence of callback. When nothing is
                    // left it returns null, and the key is then not re-added, so empty keys vanish
                    // from the map.
                    _events = Delegate.Remove(_events, callback);
                    _EventList.Remove(key);
                    if (null != _events)
                    {
                        _EventList.Add(key, _events);
                    }
                }
            }

            if (_OnceEventList.ContainsKey(key))
            {
                if (_OnceEventList.TryGetValue(key, out Delegate _events) && null != _events)
                {
                    _events = Delegate.Remove(_events, callback);
                    _OnceEventList.Remove(key);
                    if (null != _events)
                    {
                        _OnceEventList.Add(key, _events);
                    }
                }
            }
        }


        /// <summary>
        /// 取消监听
        /// </summary>
        /// <param name="key">事件</param>
        public void Off(T key)
        {
            // Drops every persistent and every one-shot listener for the key.
            if (_EventList.ContainsKey(key))
            {
                _EventList.Remove(key);
            }

            if (_OnceEventList.ContainsKey(key))
            {
                _OnceEventList.Remove(key);
            }
        }



        /// <summary>
        /// 移除所有监听
        /// </summary>
        public void Clear()
        {
            _EventList.Clear();
            _OnceEventList.Clear();
        }
    }

    public class FightEvent
    {
        public FightEvent() { }

        /// <summary>
        /// Base for typed events. The protected constructor means only subclasses can be created
        /// and emitted.
        /// </summary>
        abstract public class IEvent
        {
            protected IEvent() { }
        }

        /// <summary>
        /// Keys here are Type objects, stored as object.
        /// </summary>
        private FightEvent<Object> _TypeEvent = new FightEvent<Object>();
        private FightEvent<string> _StringEvent = new FightEvent<string>();
        private FightEvent<int> _IntEvent = new FightEvent<int>();

        public void Emit<T>(T args = null) where T : FightEvent.IEvent
        {
            // The key is typeof(T), the static type argument, not the runtime type.
            // Emit<Base>(derived) reaches only On<Base> listeners. The event is passed as the
            // single argument, so a call with no argument gives listeners null.
            _TypeEvent.Emit(typeof(T), args);
        }
        public void Emit(string eventName, params object[] args)
        {
            // Wrapping args in another array makes DynamicInvoke pass the whole params array as
            // the one object[] parameter. Example: Emit("hit", 1, 2) gives the callback
            // object[]{1, 2}.
            _StringEvent.Emit(eventName, new object[] { args });
        }
        public void Emit(int eventNumber, params object[] args)
        {
            _IntEvent.Emit(eventNumber, new object[] { args });
        }

        public void On<T>(Action<T> callback) where T : FightEvent.IEvent
        {
            // Every listener for a given T is an Action<T>, so Combine never mixes delegate types
            // under one key.
            _TypeEvent.On(typeof(T), callback);
        }
        public void On(string eventName, Action<object[]> callback)
        {
            _StringEvent.On(eventName, callback);
        }
        public void On(int eventNumber, Action<object[]> callback)
        {
            _IntEvent.On(eventNumber, callback);
        }

        public void Once<T>(Action<T> callback) where T : FightEvent.IEvent
        {
            _TypeEvent.Once(typeof(T), callback);
        }
        public void Once(string eventName, Action<object[]> callback)
        {
            _StringEvent.Once(eventName, callback);
        }
        public void Once(int eventNumber, Action<object[]> callback)
        {
            _IntEvent.Once(eventNumber, callback);
        }

        public void Off<T>(Action<T> callback) where T : FightEvent.IEvent
        {
            _TypeEvent.Off(typeof(T), callback);
        }
        public void Off(string eventName, Action<object[]> callback)
        {
            _StringEvent.Off(eventName, callback);
        }
        public void Off(int eventNumber, Action<object[]> callback)
        {
            _IntEvent.Off(eventNumber, callback);
        }

        /// <summary>
        /// Removes all persistent and one-shot listeners for T.
        /// </summary>
        public void Off<T>() where T : FightEvent.IEvent
        {
            _TypeEvent.Off(typeof(T));
        }
        public void Off(string eventName)
        {
            _StringEvent.Off(eventName);
        }
        public void Off(int eventNumber)
        {
            _IntEvent.Off(eventNumber);
        }

        public void Clear()
        {
            _TypeEvent.Clear();
            _StringEvent.Clear();
            _IntEvent.Clear();
        }
    }
}
