/*
 * Routes events by payload type: a subscriber registers an EventHandler<GenericEventArg<T>>, and
 * Raise<T> invokes the handlers registered under typeof(T). The mode is fixed at construction.
 * With weak references, the per-type lists hold WeakReference entries and _kept ties each
 * delegate's lifetime to its target; otherwise the lists hold the delegates themselves. Subscribe,
 * Unsubscribe, Clear and ClearDeadReferences edit those lists under the same lock that Raise holds
 * while it walks them. Errors go to the optional Logger through onLog.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading;
using daldelor.Logging;


namespace Calletia.Aux
{
    //*************************************************
    //*************************************************
    //              G e n e r i c   E v e n t   B r o k e r

    public class EventBroker
    {
        /// <summary>
        /// Set once in the constructor and branched on by every method. Clear creates only the
        /// dictionary for this mode, so the other one stays null.
        /// </summary>
        private readonly bool _useWeakRefs;
        private const String CN = "EventBroker.";


        /// <summary>
        /// Weak mode store: payload type to weak references of its handlers. Entries whose target
        /// died or was cleared stay until Unsubscribe or ClearDeadReferences removes them.
        /// </summary>
        private Dictionary<Type, List<WeakReference>> _weakRefs;
        /// <summary>
        /// Strong mode store: payload type to the handler delegates themselves, which keeps each
        /// subscriber reachable until it unsubscribes or the list is cleared.
        /// </summary>
        private Dictionary<Type, List<Object>> _strongRefs;

        /// <summary>
        /// Weak mode: keeps each subscribed handler for as long as its target lives (a static one
        /// for as long as the broker), so a handler made inline (a method group or lambda) is not
        /// collected while its subscriber lives.
        /// </summary>
        private readonly ConditionalWeakTable<Object, List<Object>> _kept = new ConditionalWeakTable<Object, List<Object>>();

        /// <summary>
        /// Every public method locks this object. Handlers invoked from Raise therefore run inside
        /// the lock.
        /// </summary>
        private readonly object _guard;

        public EventBroker(bool UseWeakReferences)
        {
            // Must exist before Clear runs, because Clear locks it to create the store for the
            // chosen mode.
            _guard = new object();

            _useWeakRefs = UseWeakReferences;
            Clear();
        }

        /// <summary>
        /// Optional; while null, onLog drops every message.
        /// </summary>
        public daldelor.Logging.ILogger Logger { get; set; }

        /// <summary>
        /// Prefixes the source with the class name, giving for example
        /// "EventBroker.Raise&lt;...&gt;". Any exception thrown by the logger is swallowed, so a
        /// failing logger never propagates out of onLog.
        /// </summary>
        void onLog(daldelor.Logging.LogLevel lvl, string msg, string src)
        {
            if (Logger != null)
            {
                try
                {
                    Logger.Write(lvl, msg, CN + src);
                }
                catch { }
            }
        }


        /// <summary>
        /// Replaces the dictionary instead of emptying it.
        /// </summary>
        public void Clear()
        {
            lock (_guard)
            {
                // Only the store of the current mode is replaced; _kept is left as it is, so kept
                // delegates stay tied to their targets.
                if (_useWeakRefs)
                {
                    _weakRefs = new Dictionary<Type, List<WeakReference>>();
                    return;
                }

                _strongRefs = new Dictionary<Type, List<Object>>();
            }
        }

        public void Clear<T> ()
        {
            lock (_guard)
            {
                // Empties the list for one payload type but keeps the key, so a later Subscribe<T>
                // reuses the same list; an unknown type is a no-op.
                Type eventType = typeof (T);

            
                if (_useWeakRefs)
                {
                    if (_weakRefs.ContainsKey(eventType))
                        _weakRefs[eventType].Clear();
                }
                else
                {
                    if (_strongRefs.ContainsKey(eventType))
                        _strongRefs[eventType].Clear();
                }

            }
        }

        public void Raise<T> (Object sender, T data)
        {
            // Runs the handlers synchronously on the caller's thread.
            Raise(sender, data, false);
        }
        
        public void Raise<T>(Object sender, T data, bool useThreadPool)
        {
            // With useThreadPool each handler is only queued here and runs later, outside the
            // lock. Otherwise the handlers run in list order inside the lock.
            lock (_guard)
            {
                Type eventType = typeof(T);
                string Src = "Raise<" + eventType.ToString() + ">";

                // In strong mode an exception rethrown by a synchronous handler leaves Raise and
                // skips the handlers after it in the copy.
                if (_useWeakRefs)
                {
                    if (_weakRefs.ContainsKey(eventType))
                    {
                        // The loop runs over a copy, as a handler may subscribe or unsubscribe. A
                        // failing weak handler is cleared in place, not removed;
                        // ClearDeadReferences drops such entries later.
                        foreach (WeakReference wr in _weakRefs[eventType].ToArray())
                            if (wr != null && wr.IsAlive && wr.Target != null)
                            {
                                try
                                {
                                    // The list is keyed by typeof(T), so the cast yields the
                                    // handler. If it yields null, raise logs the problem and
                                    // returns false without throwing, and the entry stays.
                                    raise(wr.Target as EventHandler<GenericEventArg<T>>, sender, data, useThreadPool);
                                }
                                catch
                                {

                                    // Reached when a synchronous handler throws, since raise logs
                                    // and rethrows. Exceptions from queued handlers are logged
                                    // inside the work item and never arrive here.
                                    onLog(LogLevel.Error, "raise failed, clearing wref target.", Src);
                                    wr.Target = null;
                                }
                            }
                    }

                }

                else
                if (_strongRefs.ContainsKey(eventType))
                    foreach (EventHandler<GenericEventArg<T>> eh in _strongRefs[eventType].ToArray())
                        raise(eh, sender, data, useThreadPool);

            }

        }


        /// <summary>
        /// Returns false only for a null handler, and Raise ignores the result. Each invocation
        /// gets its own GenericEventArg&lt;T&gt; wrapping the same data.
        /// </summary>
        private bool raise<T>(EventHandler<GenericEventArg<T>> eh, Object sender, T data, bool tp)
        {
            string Src = "raise<" + typeof(T).ToString() + ">";
            if (eh != null)
            {
                if (tp)

                {
                    // The delegate is captured here, so a queued handler can still run after
                    // Unsubscribe or Clear. Queued handlers may run in any order relative to each
                    // other.
                    ThreadPool.QueueUserWorkItem(delegate(Object c)
                                                     {
                                                         try
                                                         {                                 
                                                             eh.Invoke(sender, new GenericEventArg<T>(data));
                                                         }
                                                         catch (Exception ex)
                                                         {
                                                             string aSrc="raise<" + typeof(T).ToString() + ">";
                                                             onLog(LogLevel.Error, ex.Message, aSrc);
                                                             onLog(LogLevel.Error, ex.StackTrace, aSrc);
                                                         }
                                                     });
                }
                else

                    try
                    {
                        eh.Invoke(sender, new GenericEventArg<T>(data));
                    }

                    catch (Exception ex)
                    {
                        string aSrc="raise<" + typeof(T).ToString() + ">";
                        onLog(LogLevel.Error, ex.Message, aSrc);
                        onLog(LogLevel.Error, ex.StackTrace, aSrc);
                        // Rethrown after logging so the caller sees the failure; in weak mode
                        // Raise catches it and clears the entry.
                        throw;
                    }

            }
            else
            {
                onLog(LogLevel.Error, "eh is null", Src);
                return false;
            }
            return true;
        }


        public void Subscribe<T> (EventHandler<GenericEventArg<T>> e)
        {
            // A null handler is ignored silently, whereas Unsubscribe logs it.
            if (e == null)
                return;

            lock (_guard)
            {
                Type eventType = typeof(T);

                if (_useWeakRefs)
                {
                    if (!_weakRefs.ContainsKey(eventType))
                        _weakRefs[eventType] = new List<WeakReference>();

                    int deadCount = 0;
                    foreach (WeakReference wr in _weakRefs[eventType])
                        if (wr != null && wr.IsAlive)
                        {
                            // Delegate equality compares target and method, so the same method on
                            // the same object is added once, even when it comes from two
                            // separately created delegates.
                            if (e.Equals(wr.Target))
                                return;
                        }
                        else
                            deadCount++;

                    _weakRefs[eventType].Add(new WeakReference(e));
                    // Keyed by e.Target, so the table entry and the delegate in it are collected
                    // together with the subscriber; a static handler is keyed by _guard and lives
                    // as long as the broker. The Contains check stops a re-subscription from
                    // storing a second copy.
                    List<Object> kept = _kept.GetOrCreateValue(e.Target ?? _guard);
                    if (!kept.Contains(e)) kept.Add(e);
                    // More than two dead entries in this type's list start a sweep of every type's
                    // list; for example, three collected subscribers give deadCount 3.
                    // ClearDeadReferences takes the same lock, which this thread already holds, so
                    // it re-enters it.
                    if (deadCount > 2) ClearDeadReferences();
                }
                else
                {
                    if (!_strongRefs.ContainsKey(eventType))
                        _strongRefs[eventType] = new List<object>();

                    // Contains uses delegate equality, so duplicates are rejected here as in weak
                    // mode.
                    if (!_strongRefs[eventType].Contains(e))
                        _strongRefs[eventType].Add(e);
                }

            }
        }



        public void Unsubscribe<T>(EventHandler<GenericEventArg<T>> e)
        {
            lock (_guard)
            {

                Type eventType = typeof(T);
                string Src = "Unsubscribe<" + (eventType != null ? eventType.ToString() : "N") + ">";
                if (e == null)
                {
                    onLog(LogLevel.Error, "Handler is null", Src);

                    return;
                }

                if (eventType == null)
                {

                    onLog(LogLevel.Error, "type is null", Src);

                    return;
                }



                // Besides removing every entry equal to e, the weak branch also drops the dead or
                // cleared entries of that type.
                if (_useWeakRefs)
                {
                    if (_weakRefs ==null)
                    {
                        return;
                    }
                    List<WeakReference> wrList;

                    if (_weakRefs.TryGetValue(eventType, out wrList))
                    {
                        if (wrList == null)
                        {
                           onLog (LogLevel.Fatal, "bucket is null ", Src);
                           Logger.Flush ();
                           return;
                        }

                        // Removals are collected first, because a List cannot be modified while
                        // foreach walks it.
                        List<WeakReference> toRemove = new List<WeakReference>();

                        foreach (WeakReference wr in wrList)
                            if (wr == null)
                            {
                                onLog(LogLevel.Error, "wr " + eventType.Name, Src);
                            }
                            else
                            if (!wr.IsAlive || wr.Target == null || e.Equals(wr.Target))
                                toRemove.Add(wr);

                        foreach (WeakReference wr in toRemove)
                            wrList.Remove(wr);



                    }

                }
                else
                    if (_strongRefs.ContainsKey(eventType))

                        while (_strongRefs[eventType].Contains(e))
                            _strongRefs[eventType].Remove(e);




            }
        }


        /// <summary>
        /// Returns how many entries were removed across all payload types; in strong mode it does
        /// nothing and returns 0. Only the lists change, not the dictionary, so walking Keys while
        /// removing is allowed.
        /// </summary>
        public int ClearDeadReferences()
        {
            lock (_guard)
            {
                int removed = 0;

                if (_useWeakRefs)
                {
                    foreach (Type eventType in _weakRefs.Keys)
                    {
                        List<WeakReference> toRemove = new List<WeakReference>();

                        foreach (WeakReference wr in _weakRefs[eventType])
                            if (!wr.IsAlive || wr.Target == null)
                                toRemove.Add(wr);


                        foreach (WeakReference wr in toRemove)
                            if (_weakRefs[eventType].Remove(wr))
                                removed++;
                    }
                }
                return removed;

            }

        }


    }




}
