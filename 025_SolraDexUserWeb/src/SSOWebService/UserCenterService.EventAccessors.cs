/*
 * Keeps the handler lists of this SoapHttpClientProtocol subclass's events consistent under
 * concurrent subscription without taking locks. Each event is paired with one delegate field. Its
 * add and remove accessors read that field, build a new multicast delegate with Delegate.Combine
 * or Delegate.Remove, and publish it with Interlocked.CompareExchange. They retry until no other
 * thread wrote the field in between. In this file the fields are the only shared state, and each
 * field is written only through its own event's accessors, so add and remove calls may interleave
 * in any order from any thread.
 */
namespace SolraDex.User.Web.SSOWebService
{
    using System.Web.Services;
    using System.Web.Services.Protocols;
    using System;
    using System.Threading;
    using System.Xml.Serialization;

    public partial class UserCenterService : SoapHttpClientProtocol
    {
        /// <summary>
        /// Each accessor below rebuilds the whole multicast delegate and publishes it in a single
        /// exchange. A list read from GET_USER_SYSTEMCompletedHandler is therefore always one that
        /// some add or remove produced in full, never a half-edited one.
        /// </summary>
        public event GET_USER_SYSTEMCompletedEventHandler GET_USER_SYSTEMCompleted
        {
            // Example: the field holds A, this thread adds B, and another thread adds C. This
            // thread snapshots A and builds A+B, but the other thread publishes A+C first. The
            // exchange returns A+C, which differs from A. The next pass snapshots A+C, builds
            // A+C+B and succeeds, so both new handlers stay subscribed.
            add
            {
                // Declared outside the loop because a local declared inside a do block is out of
                // scope in its while condition, and the condition must compare against the
                // snapshot this pass used.
                GET_USER_SYSTEMCompletedEventHandler snapshot;
                // This is a snapshot only. Another thread may replace GET_USER_SYSTEMCompletedHandler before the exchange
                // below, which is why the work sits inside a loop rather than being a plain
                // read-modify-write.
                GET_USER_SYSTEMCompletedEventHandler found = this.GET_USER_SYSTEMCompletedHandler;
                // The loop ends only when the value the exchange found in GET_USER_SYSTEMCompletedHandler equals the snapshot
                // the new delegate was built from. That proves no concurrent change was
                // overwritten.
                do
                {
                    // Each retry starts from the value the failed exchange returned, so the field
                    // itself is read directly only once, before the loop.
                    snapshot = found;
                    // Delegate.Combine returns a plain Delegate, hence the cast. With no
                    // subscribers, snapshot is null and Combine returns value itself. With a null
                    // value it returns snapshot, so the exchange writes back the same list.
                    // Otherwise value's invocation list is appended after snapshot's, so handlers
                    // run in the order they were added.
                    GET_USER_SYSTEMCompletedEventHandler updated = (GET_USER_SYSTEMCompletedEventHandler) Delegate.Combine(snapshot, value);
                    // CompareExchange writes updated only if GET_USER_SYSTEMCompletedHandler still equals snapshot, and it
                    // always returns what GET_USER_SYSTEMCompletedHandler held before the call. A return equal to snapshot means
                    // the write took effect.
                    found = Interlocked.CompareExchange<GET_USER_SYSTEMCompletedEventHandler>(ref this.GET_USER_SYSTEMCompletedHandler, updated, snapshot);
                }
                while (found != snapshot);
            }
            // Example: with A+B+A subscribed, removing A leaves A+B, because Delegate.Remove drops
            // only the last occurrence. Removing a handler that is not subscribed returns snapshot
            // itself, so the exchange rewrites the unchanged list and nothing is thrown.
            remove
            {
                // Kept outside the loop for the same scoping reason as in the add accessor.
                GET_USER_SYSTEMCompletedEventHandler snapshot;
                GET_USER_SYSTEMCompletedEventHandler found = this.GET_USER_SYSTEMCompletedHandler;
                do
                {
                    snapshot = found;
                    // Delegate.Remove matches entries by target object and method, not by delegate
                    // instance. Unsubscribing with a freshly created delegate for the same method
                    // on the same object still removes the one added earlier.
                    GET_USER_SYSTEMCompletedEventHandler updated = (GET_USER_SYSTEMCompletedEventHandler) Delegate.Remove(snapshot, value);
                    // If another thread adds a handler while this one is removing, the exchange
                    // fails. The next pass removes value from the list that includes the new
                    // handler, so that addition is kept.
                    found = Interlocked.CompareExchange<GET_USER_SYSTEMCompletedEventHandler>(ref this.GET_USER_SYSTEMCompletedHandler, updated, snapshot);
                }
                while (found != snapshot);
            }
        }

        /// <summary>
        /// Same lock-free compare-and-swap pattern as GET_USER_SYSTEMCompleted, applied to GETUSER_IDAddLocationIDCompletedHandler.
        /// Concurrent add and remove calls never lose each other's changes.
        /// </summary>
        public event GETUSER_IDAddLocationIDCompletedEventHandler GETUSER_IDAddLocationIDCompleted
        {
            // A failed exchange costs one discarded delegate. Each retry happens only because some
            // other write to GETUSER_IDAddLocationIDCompletedHandler landed, so the accessors as a
            // group always make progress even under heavy contention.
            add
            {
                GETUSER_IDAddLocationIDCompletedEventHandler snapshot;
                // This read only seeds the first attempt. A stale value here is harmless because
                // the exchange rejects it and returns the current one.
                GETUSER_IDAddLocationIDCompletedEventHandler found = this.GETUSER_IDAddLocationIDCompletedHandler;
                do
                {
                    snapshot = found;
                    // Combining into a fresh delegate leaves the snapshot object untouched. Code
                    // that copied GETUSER_IDAddLocationIDCompletedHandler earlier keeps invoking
                    // exactly the handlers present when it copied.
                    GETUSER_IDAddLocationIDCompletedEventHandler updated = (GETUSER_IDAddLocationIDCompletedEventHandler) Delegate.Combine(snapshot, value);
                    // The loop repeats whenever GETUSER_IDAddLocationIDCompletedHandler changed after the snapshot was taken.
                    found = Interlocked.CompareExchange<GETUSER_IDAddLocationIDCompletedEventHandler>(ref this.GETUSER_IDAddLocationIDCompletedHandler, updated, snapshot);
                }
                while (found != snapshot);
            }
            // Example under contention: the field holds A+B and this thread removes B, building A,
            // but another thread publishes A+B+C first. The exchange returns A+B+C, the next pass
            // builds A+C from it, and C survives.
            remove
            {
                GETUSER_IDAddLocationIDCompletedEventHandler snapshot;
                GETUSER_IDAddLocationIDCompletedEventHandler found = this.GETUSER_IDAddLocationIDCompletedHandler;
                do
                {
                    snapshot = found;
                    // When nothing is subscribed, snapshot is null, Delegate.Remove returns null
                    // and the exchange swaps null for null, so removing from an empty event
                    // changes nothing.
                    GETUSER_IDAddLocationIDCompletedEventHandler updated = (GETUSER_IDAddLocationIDCompletedEventHandler) Delegate.Remove(snapshot, value);
                    found = Interlocked.CompareExchange<GETUSER_IDAddLocationIDCompletedEventHandler>(ref this.GETUSER_IDAddLocationIDCompletedHandler, updated, snapshot);
                }
                while (found != snapshot);
            }
        }

        /// <summary>
        /// Same retry-until-unchanged subscription pattern, applied to GET_NEXT_WEBSEBSERVICECompletedHandler.
        /// </summary>
        public event GET_NEXT_WEBSEBSERVICECompletedEventHandler GET_NEXT_WEBSEBSERVICECompleted
        {
            // Adding the same handler twice is not deduplicated. Combine appends it again, so it
            // is called twice each time the combined delegate is invoked.
            add
            {
                GET_NEXT_WEBSEBSERVICECompletedEventHandler snapshot;
                // Only the exchange's return value decides whether the loop ends, so nothing
                // depends on this first plain read being current.
                GET_NEXT_WEBSEBSERVICECompletedEventHandler found = this.GET_NEXT_WEBSEBSERVICECompletedHandler;
                do
                {
                    snapshot = found;
                    GET_NEXT_WEBSEBSERVICECompletedEventHandler updated = (GET_NEXT_WEBSEBSERVICECompletedEventHandler) Delegate.Combine(snapshot, value);
                    // The write to GET_NEXT_WEBSEBSERVICECompletedHandler happens only if it still holds the snapshot. Otherwise the
                    // returned current value seeds the next attempt.
                    found = Interlocked.CompareExchange<GET_NEXT_WEBSEBSERVICECompletedEventHandler>(ref this.GET_NEXT_WEBSEBSERVICECompletedHandler, updated, snapshot);
                }
                while (found != snapshot);
            }
            // A multicast value is removed only if its whole invocation list appears as one
            // contiguous run in the field's list. Otherwise the list comes back unchanged.
            remove
            {
                GET_NEXT_WEBSEBSERVICECompletedEventHandler snapshot;
                GET_NEXT_WEBSEBSERVICECompletedEventHandler found = this.GET_NEXT_WEBSEBSERVICECompletedHandler;
                do
                {
                    snapshot = found;
                    // Removing the final handler leaves null in GET_NEXT_WEBSEBSERVICECompletedHandler.
                    GET_NEXT_WEBSEBSERVICECompletedEventHandler updated = (GET_NEXT_WEBSEBSERVICECompletedEventHandler) Delegate.Remove(snapshot, value);
                    // The exchange also acts as a full memory fence, so the new delegate is
                    // completely constructed before any thread can observe it in
                    // GET_NEXT_WEBSEBSERVICECompletedHandler.
                    found = Interlocked.CompareExchange<GET_NEXT_WEBSEBSERVICECompletedEventHandler>(ref this.GET_NEXT_WEBSEBSERVICECompletedHandler, updated, snapshot);
                }
                while (found != snapshot);
            }
        }

        /// <summary>
        /// Same lock-free pattern, applied to GetChildrenNodesCompletedHandler. Each accessor builds a new delegate and never
        /// edits the existing one in place.
        /// </summary>
        public event GetChildrenNodesCompletedEventHandler GetChildrenNodesCompleted
        {
            // Nothing here locks, so a thread subscribing to GetChildrenNodesCompleted never waits
            // for another. It only repeats its own short computation if it lost a race.
            add
            {
                GetChildrenNodesCompletedEventHandler snapshot;
                GetChildrenNodesCompletedEventHandler found = this.GetChildrenNodesCompletedHandler;
                do
                {
                    snapshot = found;
                    // value may be null. Combine then returns snapshot unchanged and the event
                    // keeps its current subscribers.
                    GetChildrenNodesCompletedEventHandler updated = (GetChildrenNodesCompletedEventHandler) Delegate.Combine(snapshot, value);
                    found = Interlocked.CompareExchange<GetChildrenNodesCompletedEventHandler>(ref this.GetChildrenNodesCompletedHandler, updated, snapshot);
                }
                while (found != snapshot);
            }
            // Unsubscribing while a handler list is being invoked does not change that invocation,
            // since the list being invoked is a separate delegate object that never changes.
            remove
            {
                GetChildrenNodesCompletedEventHandler snapshot;
                GetChildrenNodesCompletedEventHandler found = this.GetChildrenNodesCompletedHandler;
                do
                {
                    snapshot = found;
                    GetChildrenNodesCompletedEventHandler updated = (GetChildrenNodesCompletedEventHandler) Delegate.Remove(snapshot, value);
                    // found holds the field as it was just before this exchange. Comparing it with
                    // snapshot, not with updated, tells whether this pass's write landed.
                    found = Interlocked.CompareExchange<GetChildrenNodesCompletedEventHandler>(ref this.GetChildrenNodesCompletedHandler, updated, snapshot);
                }
                while (found != snapshot);
            }
        }

        /// <summary>
        /// Same compare-and-swap loop, applied to GetLocationIDOfNodeCompletedHandler.
        /// </summary>
        public event GetLocationIDOfNodeCompletedEventHandler GetLocationIDOfNodeCompleted
        {
            // With no contention the loop runs once. The field is null, so snapshot is null and
            // updated becomes value. The exchange sees null, writes value and returns null, which
            // equals snapshot and ends the loop.
            add
            {
                GetLocationIDOfNodeCompletedEventHandler snapshot;
                GetLocationIDOfNodeCompletedEventHandler found = this.GetLocationIDOfNodeCompletedHandler;
                do
                {
                    snapshot = found;
                    GetLocationIDOfNodeCompletedEventHandler updated = (GetLocationIDOfNodeCompletedEventHandler) Delegate.Combine(snapshot, value);
                    // The write succeeds only if GetLocationIDOfNodeCompletedHandler is unchanged since the snapshot.
                    found = Interlocked.CompareExchange<GetLocationIDOfNodeCompletedEventHandler>(ref this.GetLocationIDOfNodeCompletedHandler, updated, snapshot);
                }
                while (found != snapshot);
            }
            // Uncontended removal also finishes in one pass. With the field at A+B and removing A,
            // updated becomes B. The exchange finds A+B, writes B and returns A+B, which matches
            // snapshot.
            remove
            {
                GetLocationIDOfNodeCompletedEventHandler snapshot;
                GetLocationIDOfNodeCompletedEventHandler found = this.GetLocationIDOfNodeCompletedHandler;
                do
                {
                    snapshot = found;
                    // Only the last occurrence of value is taken out, so a handler subscribed
                    // twice still runs once after a single removal.
                    GetLocationIDOfNodeCompletedEventHandler updated = (GetLocationIDOfNodeCompletedEventHandler) Delegate.Remove(snapshot, value);
                    found = Interlocked.CompareExchange<GetLocationIDOfNodeCompletedEventHandler>(ref this.GetLocationIDOfNodeCompletedHandler, updated, snapshot);
                }
                while (found != snapshot);
            }
        }

        /// <summary>
        /// Same lock-free subscription pattern, applied to GetNodeByTypeCompletedHandler.
        /// </summary>
        public event GetNodeByTypeCompletedEventHandler GetNodeByTypeCompleted
        {
            // Handlers from different threads end up in the order their exchanges succeeded, not
            // the order their add calls started. A thread that loses a race appends its handler
            // after the winner's.
            add
            {
                GetNodeByTypeCompletedEventHandler snapshot;
                GetNodeByTypeCompletedEventHandler found = this.GetNodeByTypeCompletedHandler;
                do
                {
                    snapshot = found;
                    GetNodeByTypeCompletedEventHandler updated = (GetNodeByTypeCompletedEventHandler) Delegate.Combine(snapshot, value);
                    found = Interlocked.CompareExchange<GetNodeByTypeCompletedEventHandler>(ref this.GetNodeByTypeCompletedHandler, updated, snapshot);
                }
                while (found != snapshot);
            }
            // A remove racing with an add of the same handler can finish either way. If the add
            // publishes first, the retry removes that handler's last occurrence. If the remove
            // publishes first, the add then appends it again.
            remove
            {
                GetNodeByTypeCompletedEventHandler snapshot;
                GetNodeByTypeCompletedEventHandler found = this.GetNodeByTypeCompletedHandler;
                do
                {
                    snapshot = found;
                    // After the last handler is removed, GetNodeByTypeCompletedHandler holds null.
                    GetNodeByTypeCompletedEventHandler updated = (GetNodeByTypeCompletedEventHandler) Delegate.Remove(snapshot, value);
                    found = Interlocked.CompareExchange<GetNodeByTypeCompletedEventHandler>(ref this.GetNodeByTypeCompletedHandler, updated, snapshot);
                }
                while (found != snapshot);
            }
        }

        /// <summary>
        /// Same retry loop, applied to GetNodesCompletedHandler.
        /// </summary>
        public event GetNodesCompletedEventHandler GetNodesCompleted
        {
            // Each pass has no side effect before the exchange other than building a new delegate,
            // which is why repeating the body after a failed exchange is harmless.
            add
            {
                GetNodesCompletedEventHandler snapshot;
                GetNodesCompletedEventHandler found = this.GetNodesCompletedHandler;
                do
                {
                    snapshot = found;
                    GetNodesCompletedEventHandler updated = (GetNodesCompletedEventHandler) Delegate.Combine(snapshot, value);
                    // The exchange is the only write to GetNodesCompletedHandler in this accessor, so a failed attempt
                    // leaves the field untouched.
                    found = Interlocked.CompareExchange<GetNodesCompletedEventHandler>(ref this.GetNodesCompletedHandler, updated, snapshot);
                }
                while (found != snapshot);
            }
            // A removal can never bring back a handler that another thread removed in the
            // meantime. The exchange fails and the retry starts from the list without that
            // handler.
            remove
            {
                GetNodesCompletedEventHandler snapshot;
                GetNodesCompletedEventHandler found = this.GetNodesCompletedHandler;
                do
                {
                    snapshot = found;
                    GetNodesCompletedEventHandler updated = (GetNodesCompletedEventHandler) Delegate.Remove(snapshot, value);
                    found = Interlocked.CompareExchange<GetNodesCompletedEventHandler>(ref this.GetNodesCompletedHandler, updated, snapshot);
                }
                while (found != snapshot);
            }
        }

        /// <summary>
        /// Same lock-free pattern, applied to GetPageCompletedHandler.
        /// </summary>
        public event GetPageCompletedEventHandler GetPageCompleted
        {
            // Within one pass, snapshot, combine and exchange must stay in this order. Building
            // updated from anything but snapshot would let the exchange publish a list that drops
            // or duplicates another thread's change.
            add
            {
                GetPageCompletedEventHandler snapshot;
                GetPageCompletedEventHandler found = this.GetPageCompletedHandler;
                do
                {
                    snapshot = found;
                    GetPageCompletedEventHandler updated = (GetPageCompletedEventHandler) Delegate.Combine(snapshot, value);
                    // The loop repeats until the exchange confirms GetPageCompletedHandler still held the snapshot.
                    found = Interlocked.CompareExchange<GetPageCompletedEventHandler>(ref this.GetPageCompletedHandler, updated, snapshot);
                }
                while (found != snapshot);
            }
            // With a null value, Delegate.Remove returns snapshot unchanged, so the exchange
            // rewrites the same list and the loop stops after one uncontended pass.
            remove
            {
                GetPageCompletedEventHandler snapshot;
                GetPageCompletedEventHandler found = this.GetPageCompletedHandler;
                do
                {
                    snapshot = found;
                    GetPageCompletedEventHandler updated = (GetPageCompletedEventHandler) Delegate.Remove(snapshot, value);
                    found = Interlocked.CompareExchange<GetPageCompletedEventHandler>(ref this.GetPageCompletedHandler, updated, snapshot);
                }
                while (found != snapshot);
            }
        }

        /// <summary>
        /// Same compare-and-swap subscription loop, applied to GetPageAddLocationIDCompletedHandler.
        /// </summary>
        public event GetPageAddLocationIDCompletedEventHandler GetPageAddLocationIDCompleted
        {
            // Example with three threads adding X, Y and Z to an empty field. The first exchange
            // to land stores its handler alone. The other two fail and rebuild on it, and one of
            // them fails again, so the last may take three passes before all three are published.
            add
            {
                GetPageAddLocationIDCompletedEventHandler snapshot;
                GetPageAddLocationIDCompletedEventHandler found = this.GetPageAddLocationIDCompletedHandler;
                do
                {
                    snapshot = found;
                    GetPageAddLocationIDCompletedEventHandler updated = (GetPageAddLocationIDCompletedEventHandler) Delegate.Combine(snapshot, value);
                    found = Interlocked.CompareExchange<GetPageAddLocationIDCompletedEventHandler>(ref this.GetPageAddLocationIDCompletedHandler, updated, snapshot);
                }
                while (found != snapshot);
            }
            // A remove that loses a race is retried against the latest list. It can therefore take
            // out a handler that another thread added after this call began, as long as that
            // addition landed before this call's final exchange.
            remove
            {
                GetPageAddLocationIDCompletedEventHandler snapshot;
                GetPageAddLocationIDCompletedEventHandler found = this.GetPageAddLocationIDCompletedHandler;
                do
                {
                    snapshot = found;
                    GetPageAddLocationIDCompletedEventHandler updated = (GetPageAddLocationIDCompletedEventHandler) Delegate.Remove(snapshot, value);
                    found = Interlocked.CompareExchange<GetPageAddLocationIDCompletedEventHandler>(ref this.GetPageAddLocationIDCompletedHandler, updated, snapshot);
                }
                while (found != snapshot);
            }
        }

        /// <summary>
        /// Same lock-free pattern, applied to GetRoleIDListCompletedHandler.
        /// </summary>
        public event GetRoleIDListCompletedEventHandler GetRoleIDListCompleted
        {
            // The loop has no upper bound on retries. It stops only once no other write reached
            // GetRoleIDListCompletedHandler between this pass's snapshot and its exchange.
            add
            {
                GetRoleIDListCompletedEventHandler snapshot;
                GetRoleIDListCompletedEventHandler found = this.GetRoleIDListCompletedHandler;
                do
                {
                    snapshot = found;
                    GetRoleIDListCompletedEventHandler updated = (GetRoleIDListCompletedEventHandler) Delegate.Combine(snapshot, value);
                    // A concurrent change to GetRoleIDListCompletedHandler causes one more pass with the fresh value.
                    found = Interlocked.CompareExchange<GetRoleIDListCompletedEventHandler>(ref this.GetRoleIDListCompletedHandler, updated, snapshot);
                }
                while (found != snapshot);
            }
            // A delegate object never changes once built, so the list captured in snapshot cannot
            // shift under this pass. Only the field can move, and the exchange checks for exactly
            // that.
            remove
            {
                GetRoleIDListCompletedEventHandler snapshot;
                GetRoleIDListCompletedEventHandler found = this.GetRoleIDListCompletedHandler;
                do
                {
                    snapshot = found;
                    GetRoleIDListCompletedEventHandler updated = (GetRoleIDListCompletedEventHandler) Delegate.Remove(snapshot, value);
                    found = Interlocked.CompareExchange<GetRoleIDListCompletedEventHandler>(ref this.GetRoleIDListCompletedHandler, updated, snapshot);
                }
                while (found != snapshot);
            }
        }

        /// <summary>
        /// Same retry loop, applied to GetRoleInfoListCompletedHandler.
        /// </summary>
        public event GetRoleInfoListCompletedEventHandler GetRoleInfoListCompleted
        {
            // Adding the same handler from two threads at once yields two entries, because the
            // losing thread's retry appends to a list that already holds the winner's copy.
            add
            {
                GetRoleInfoListCompletedEventHandler snapshot;
                GetRoleInfoListCompletedEventHandler found = this.GetRoleInfoListCompletedHandler;
                do
                {
                    snapshot = found;
                    GetRoleInfoListCompletedEventHandler updated = (GetRoleInfoListCompletedEventHandler) Delegate.Combine(snapshot, value);
                    found = Interlocked.CompareExchange<GetRoleInfoListCompletedEventHandler>(ref this.GetRoleInfoListCompletedHandler, updated, snapshot);
                }
                while (found != snapshot);
            }
            // Removal mirrors addition: the same snapshot, rebuild, exchange and compare steps,
            // with Delegate.Remove in place of Delegate.Combine. Both accessors obey the same
            // retry rules for GetRoleInfoListCompletedHandler.
            remove
            {
                GetRoleInfoListCompletedEventHandler snapshot;
                GetRoleInfoListCompletedEventHandler found = this.GetRoleInfoListCompletedHandler;
                do
                {
                    snapshot = found;
                    GetRoleInfoListCompletedEventHandler updated = (GetRoleInfoListCompletedEventHandler) Delegate.Remove(snapshot, value);
                    found = Interlocked.CompareExchange<GetRoleInfoListCompletedEventHandler>(ref this.GetRoleInfoListCompletedHandler, updated, snapshot);
                }
                while (found != snapshot);
            }
        }

        /// <summary>
        /// Same lock-free subscription pattern, applied to GetRoleListAddtionIDCompletedHandler.
        /// </summary>
        public event GetRoleListAddtionIDCompletedEventHandler GetRoleListAddtionIDCompleted
        {
            // The only state shared between concurrent callers is
            // GetRoleListAddtionIDCompletedHandler itself. snapshot, updated and found are locals
            // of each call, so racing calls never see each other's partial work.
            add
            {
                GetRoleListAddtionIDCompletedEventHandler snapshot;
                GetRoleListAddtionIDCompletedEventHandler found = this.GetRoleListAddtionIDCompletedHandler;
                do
                {
                    snapshot = found;
                    GetRoleListAddtionIDCompletedEventHandler updated = (GetRoleListAddtionIDCompletedEventHandler) Delegate.Combine(snapshot, value);
                    found = Interlocked.CompareExchange<GetRoleListAddtionIDCompletedEventHandler>(ref this.GetRoleListAddtionIDCompletedHandler, updated, snapshot);
                }
                while (found != snapshot);
            }
            // Example: the field holds A+B+C and value is the multicast B+C. The run B+C is found,
            // so the result is A. Passing C+B instead finds no such run and leaves A+B+C in place.
            remove
            {
                GetRoleListAddtionIDCompletedEventHandler snapshot;
                GetRoleListAddtionIDCompletedEventHandler found = this.GetRoleListAddtionIDCompletedHandler;
                do
                {
                    snapshot = found;
                    GetRoleListAddtionIDCompletedEventHandler updated = (GetRoleListAddtionIDCompletedEventHandler) Delegate.Remove(snapshot, value);
                    found = Interlocked.CompareExchange<GetRoleListAddtionIDCompletedEventHandler>(ref this.GetRoleListAddtionIDCompletedHandler, updated, snapshot);
                }
                while (found != snapshot);
            }
        }

        /// <summary>
        /// Same compare-and-swap loop, applied to GetRoleListCompletedHandler.
        /// </summary>
        public event GetRoleListCompletedEventHandler GetRoleListCompleted
        {
            // When add returns, the field has held a list containing value at least once, though a
            // concurrent remove may already have taken it out again.
            add
            {
                GetRoleListCompletedEventHandler snapshot;
                GetRoleListCompletedEventHandler found = this.GetRoleListCompletedHandler;
                do
                {
                    snapshot = found;
                    GetRoleListCompletedEventHandler updated = (GetRoleListCompletedEventHandler) Delegate.Combine(snapshot, value);
                    found = Interlocked.CompareExchange<GetRoleListCompletedEventHandler>(ref this.GetRoleListCompletedHandler, updated, snapshot);
                }
                while (found != snapshot);
            }
            // When remove returns, the list this call published holds one fewer occurrence of
            // value than the list it started from. A concurrent add may have put value back since.
            remove
            {
                GetRoleListCompletedEventHandler snapshot;
                GetRoleListCompletedEventHandler found = this.GetRoleListCompletedHandler;
                do
                {
                    snapshot = found;
                    GetRoleListCompletedEventHandler updated = (GetRoleListCompletedEventHandler) Delegate.Remove(snapshot, value);
                    found = Interlocked.CompareExchange<GetRoleListCompletedEventHandler>(ref this.GetRoleListCompletedHandler, updated, snapshot);
                }
                while (found != snapshot);
            }
        }

        /// <summary>
        /// Same lock-free pattern, applied to GetNodeRoleNameLstCompletedHandler.
        /// </summary>
        public event GetNodeRoleNameLstCompletedEventHandler GetNodeRoleNameLstCompleted
        {
            // Apart from concurrent removals, the number of entries grows by exactly one for each
            // add of a single-method delegate, whatever the contention. Each pass recombines from
            // the latest list, and only one pass per call is published.
            add
            {
                GetNodeRoleNameLstCompletedEventHandler snapshot;
                GetNodeRoleNameLstCompletedEventHandler found = this.GetNodeRoleNameLstCompletedHandler;
                do
                {
                    snapshot = found;
                    GetNodeRoleNameLstCompletedEventHandler updated = (GetNodeRoleNameLstCompletedEventHandler) Delegate.Combine(snapshot, value);
                    found = Interlocked.CompareExchange<GetNodeRoleNameLstCompletedEventHandler>(ref this.GetNodeRoleNameLstCompletedHandler, updated, snapshot);
                }
                while (found != snapshot);
            }
            // A remove whose exchange fails never leaves a partial result. The updated delegate
            // from that pass is dropped and the field keeps the value the winning thread stored.
            remove
            {
                GetNodeRoleNameLstCompletedEventHandler snapshot;
                GetNodeRoleNameLstCompletedEventHandler found = this.GetNodeRoleNameLstCompletedHandler;
                do
                {
                    snapshot = found;
                    GetNodeRoleNameLstCompletedEventHandler updated = (GetNodeRoleNameLstCompletedEventHandler) Delegate.Remove(snapshot, value);
                    found = Interlocked.CompareExchange<GetNodeRoleNameLstCompletedEventHandler>(ref this.GetNodeRoleNameLstCompletedHandler, updated, snapshot);
                }
                while (found != snapshot);
            }
        }

        /// <summary>
        /// Same retry-until-unchanged pattern, applied to GetPageBAP_GROUPSSortAddLocationIDCompletedHandler.
        /// </summary>
        public event GetPageBAP_GROUPSSortAddLocationIDCompletedEventHandler GetPageBAP_GROUPSSortAddLocationIDCompleted
        {
            // These accessors never clear GetPageBAP_GROUPSSortAddLocationIDCompletedHandler on
            // their own. A handler stays in the list until a matching remove takes it out.
            add
            {
                GetPageBAP_GROUPSSortAddLocationIDCompletedEventHandler snapshot;
                GetPageBAP_GROUPSSortAddLocationIDCompletedEventHandler found = this.GetPageBAP_GROUPSSortAddLocationIDCompletedHandler;
                do
                {
                    snapshot = found;
                    GetPageBAP_GROUPSSortAddLocationIDCompletedEventHandler updated = (GetPageBAP_GROUPSSortAddLocationIDCompletedEventHandler) Delegate.Combine(snapshot, value);
                    found = Interlocked.CompareExchange<GetPageBAP_GROUPSSortAddLocationIDCompletedEventHandler>(ref this.GetPageBAP_GROUPSSortAddLocationIDCompletedHandler, updated, snapshot);
                }
                while (found != snapshot);
            }
            // Example: with A+A subscribed, one removal leaves A and a second leaves null. A third
            // finds nothing to remove and keeps null.
            remove
            {
                GetPageBAP_GROUPSSortAddLocationIDCompletedEventHandler snapshot;
                GetPageBAP_GROUPSSortAddLocationIDCompletedEventHandler found = this.GetPageBAP_GROUPSSortAddLocationIDCompletedHandler;
                do
                {
                    snapshot = found;
                    GetPageBAP_GROUPSSortAddLocationIDCompletedEventHandler updated = (GetPageBAP_GROUPSSortAddLocationIDCompletedEventHandler) Delegate.Remove(snapshot, value);
                    found = Interlocked.CompareExchange<GetPageBAP_GROUPSSortAddLocationIDCompletedEventHandler>(ref this.GetPageBAP_GROUPSSortAddLocationIDCompletedHandler, updated, snapshot);
                }
                while (found != snapshot);
            }
        }

        /// <summary>
        /// Same compare-and-swap loop, applied to GetPageBAP_GROUPSSortCompletedHandler.
        /// </summary>
        public event GetPageBAP_GROUPSSortCompletedEventHandler GetPageBAP_GROUPSSortCompleted
        {
            // Example racing with a removal: the field holds A, and this thread adds B from
            // snapshot A while another thread removes A and publishes null. The exchange returns
            // null, and the next pass combines null with B and publishes B alone.
            add
            {
                GetPageBAP_GROUPSSortCompletedEventHandler snapshot;
                GetPageBAP_GROUPSSortCompletedEventHandler found = this.GetPageBAP_GROUPSSortCompletedHandler;
                do
                {
                    snapshot = found;
                    GetPageBAP_GROUPSSortCompletedEventHandler updated = (GetPageBAP_GROUPSSortCompletedEventHandler) Delegate.Combine(snapshot, value);
                    found = Interlocked.CompareExchange<GetPageBAP_GROUPSSortCompletedEventHandler>(ref this.GetPageBAP_GROUPSSortCompletedHandler, updated, snapshot);
                }
                while (found != snapshot);
            }
            // Two threads removing the same single handler at once both finish without error. The
            // first publishes the list without it. The second retries, finds nothing to remove and
            // republishes that list.
            remove
            {
                GetPageBAP_GROUPSSortCompletedEventHandler snapshot;
                GetPageBAP_GROUPSSortCompletedEventHandler found = this.GetPageBAP_GROUPSSortCompletedHandler;
                do
                {
                    snapshot = found;
                    GetPageBAP_GROUPSSortCompletedEventHandler updated = (GetPageBAP_GROUPSSortCompletedEventHandler) Delegate.Remove(snapshot, value);
                    found = Interlocked.CompareExchange<GetPageBAP_GROUPSSortCompletedEventHandler>(ref this.GetPageBAP_GROUPSSortCompletedHandler, updated, snapshot);
                }
                while (found != snapshot);
            }
        }

        /// <summary>
        /// Same lock-free subscription pattern, applied to CACheckUserCompletedHandler. Concurrent subscribers are never
        /// dropped.
        /// </summary>
        public event CACheckUserCompletedEventHandler CACheckUserCompleted
        {
            // Subscriptions on different instances of this class do not interfere, since the
            // exchange targets this instance's own CACheckUserCompletedHandler.
            add
            {
                CACheckUserCompletedEventHandler snapshot;
                CACheckUserCompletedEventHandler found = this.CACheckUserCompletedHandler;
                do
                {
                    snapshot = found;
                    CACheckUserCompletedEventHandler updated = (CACheckUserCompletedEventHandler) Delegate.Combine(snapshot, value);
                    found = Interlocked.CompareExchange<CACheckUserCompletedEventHandler>(ref this.CACheckUserCompletedHandler, updated, snapshot);
                }
                while (found != snapshot);
            }
            // Removing a handler through the wrong instance has no effect, because Delegate.Remove
            // looks only in this instance's list.
            remove
            {
                CACheckUserCompletedEventHandler snapshot;
                CACheckUserCompletedEventHandler found = this.CACheckUserCompletedHandler;
                do
                {
                    snapshot = found;
                    CACheckUserCompletedEventHandler updated = (CACheckUserCompletedEventHandler) Delegate.Remove(snapshot, value);
                    found = Interlocked.CompareExchange<CACheckUserCompletedEventHandler>(ref this.CACheckUserCompletedHandler, updated, snapshot);
                }
                while (found != snapshot);
            }
        }

        /// <summary>
        /// Same retry loop, applied to DELETE_BAP_USERCompletedHandler.
        /// </summary>
        public event DELETE_BAP_USERCompletedEventHandler DELETE_BAP_USERCompleted
        {
            // Combine stores value as given. The delegate keeps its target object reachable for as
            // long as DELETE_BAP_USERCompletedHandler holds it.
            add
            {
                DELETE_BAP_USERCompletedEventHandler snapshot;
                DELETE_BAP_USERCompletedEventHandler found = this.DELETE_BAP_USERCompletedHandler;
                do
                {
                    snapshot = found;
                    DELETE_BAP_USERCompletedEventHandler updated = (DELETE_BAP_USERCompletedEventHandler) Delegate.Combine(snapshot, value);
                    found = Interlocked.CompareExchange<DELETE_BAP_USERCompletedEventHandler>(ref this.DELETE_BAP_USERCompletedHandler, updated, snapshot);
                }
                while (found != snapshot);
            }
            // Each entry is matched on both target and method, so a handler bound to a different
            // object of the same class is not taken out.
            remove
            {
                DELETE_BAP_USERCompletedEventHandler snapshot;
                DELETE_BAP_USERCompletedEventHandler found = this.DELETE_BAP_USERCompletedHandler;
                do
                {
                    snapshot = found;
                    DELETE_BAP_USERCompletedEventHandler updated = (DELETE_BAP_USERCompletedEventHandler) Delegate.Remove(snapshot, value);
                    found = Interlocked.CompareExchange<DELETE_BAP_USERCompletedEventHandler>(ref this.DELETE_BAP_USERCompletedHandler, updated, snapshot);
                }
                while (found != snapshot);
            }
        }

        /// <summary>
        /// Same lock-free pattern, applied to DELETE_BAP_USERAddLocationIDCompletedHandler.
        /// </summary>
        public event DELETE_BAP_USERAddLocationIDCompletedEventHandler DELETE_BAP_USERAddLocationIDCompleted
        {
            // The exchange is needed even when the field was null. Another thread may have
            // published a first subscriber after this pass took its null snapshot, and a plain
            // store would overwrite it.
            add
            {
                DELETE_BAP_USERAddLocationIDCompletedEventHandler snapshot;
                DELETE_BAP_USERAddLocationIDCompletedEventHandler found = this.DELETE_BAP_USERAddLocationIDCompletedHandler;
                do
                {
                    snapshot = found;
                    DELETE_BAP_USERAddLocationIDCompletedEventHandler updated = (DELETE_BAP_USERAddLocationIDCompletedEventHandler) Delegate.Combine(snapshot, value);
                    found = Interlocked.CompareExchange<DELETE_BAP_USERAddLocationIDCompletedEventHandler>(ref this.DELETE_BAP_USERAddLocationIDCompletedHandler, updated, snapshot);
                }
                while (found != snapshot);
            }
            // Removal never throws for an absent or already-removed handler, so unsubscribing
            // twice is harmless here.
            remove
            {
                DELETE_BAP_USERAddLocationIDCompletedEventHandler snapshot;
                DELETE_BAP_USERAddLocationIDCompletedEventHandler found = this.DELETE_BAP_USERAddLocationIDCompletedHandler;
                do
                {
                    snapshot = found;
                    DELETE_BAP_USERAddLocationIDCompletedEventHandler updated = (DELETE_BAP_USERAddLocationIDCompletedEventHandler) Delegate.Remove(snapshot, value);
                    found = Interlocked.CompareExchange<DELETE_BAP_USERAddLocationIDCompletedEventHandler>(ref this.DELETE_BAP_USERAddLocationIDCompletedHandler, updated, snapshot);
                }
                while (found != snapshot);
            }
        }

        /// <summary>
        /// Same compare-and-swap loop, applied to GetALLUserRelationOfRoleCompletedHandler.
        /// </summary>
        public event GetALLUserRelationOfRoleCompletedEventHandler GetALLUserRelationOfRoleCompleted
        {
            // A call needs at most one more pass than the number of other writes to
            // GetALLUserRelationOfRoleCompletedHandler that land while it is running.
            add
            {
                GetALLUserRelationOfRoleCompletedEventHandler snapshot;
                GetALLUserRelationOfRoleCompletedEventHandler found = this.GetALLUserRelationOfRoleCompletedHandler;
                do
                {
                    snapshot = found;
                    GetALLUserRelationOfRoleCompletedEventHandler updated = (GetALLUserRelationOfRoleCompletedEventHandler) Delegate.Combine(snapshot, value);
                    found = Interlocked.CompareExchange<GetALLUserRelationOfRoleCompletedEventHandler>(ref this.GetALLUserRelationOfRoleCompletedHandler, updated, snapshot);
                }
                while (found != snapshot);
            }
            // Removal keeps the remaining handlers in their original order. Only the matched
            // entries leave the invocation list.
            remove
            {
                GetALLUserRelationOfRoleCompletedEventHandler snapshot;
                GetALLUserRelationOfRoleCompletedEventHandler found = this.GetALLUserRelationOfRoleCompletedHandler;
                do
                {
                    snapshot = found;
                    GetALLUserRelationOfRoleCompletedEventHandler updated = (GetALLUserRelationOfRoleCompletedEventHandler) Delegate.Remove(snapshot, value);
                    found = Interlocked.CompareExchange<GetALLUserRelationOfRoleCompletedEventHandler>(ref this.GetALLUserRelationOfRoleCompletedHandler, updated, snapshot);
                }
                while (found != snapshot);
            }
        }

        /// <summary>
        /// Same lock-free subscription pattern, applied to InsertSSOUserCompletedHandler.
        /// </summary>
        public event InsertSSOUserCompletedEventHandler InsertSSOUserCompleted
        {
            // Subscribing from inside a running handler of this event is allowed by these
            // accessors. The new handler goes into the field's next list and does not join the
            // invocation already under way.
            add
            {
                InsertSSOUserCompletedEventHandler snapshot;
                InsertSSOUserCompletedEventHandler found = this.InsertSSOUserCompletedHandler;
                do
                {
                    snapshot = found;
                    InsertSSOUserCompletedEventHandler updated = (InsertSSOUserCompletedEventHandler) Delegate.Combine(snapshot, value);
                    found = Interlocked.CompareExchange<InsertSSOUserCompletedEventHandler>(ref this.InsertSSOUserCompletedHandler, updated, snapshot);
                }
                while (found != snapshot);
            }
            // Unsubscribing from inside a running handler only affects later invocations. The
            // handlers still pending in the current invocation are those of the delegate already
            // being invoked.
            remove
            {
                InsertSSOUserCompletedEventHandler snapshot;
                InsertSSOUserCompletedEventHandler found = this.InsertSSOUserCompletedHandler;
                do
                {
                    snapshot = found;
                    InsertSSOUserCompletedEventHandler updated = (InsertSSOUserCompletedEventHandler) Delegate.Remove(snapshot, value);
                    found = Interlocked.CompareExchange<InsertSSOUserCompletedEventHandler>(ref this.InsertSSOUserCompletedHandler, updated, snapshot);
                }
                while (found != snapshot);
            }
        }

        /// <summary>
        /// Same retry loop, applied to SSO_GET_USER_IDCompletedHandler.
        /// </summary>
        public event SSO_GET_USER_IDCompletedEventHandler SSO_GET_USER_IDCompleted
        {
            // Handlers added from separate threads run in the order their exchanges landed, so
            // callers on different threads cannot rely on any relative order between their
            // handlers.
            add
            {
                SSO_GET_USER_IDCompletedEventHandler snapshot;
                SSO_GET_USER_IDCompletedEventHandler found = this.SSO_GET_USER_IDCompletedHandler;
                do
                {
                    snapshot = found;
                    SSO_GET_USER_IDCompletedEventHandler updated = (SSO_GET_USER_IDCompletedEventHandler) Delegate.Combine(snapshot, value);
                    found = Interlocked.CompareExchange<SSO_GET_USER_IDCompletedEventHandler>(ref this.SSO_GET_USER_IDCompletedHandler, updated, snapshot);
                }
                while (found != snapshot);
            }
            // Each event here has its own field, so removing from SSO_GET_USER_IDCompletedHandler
            // never touches another event's list.
            remove
            {
                SSO_GET_USER_IDCompletedEventHandler snapshot;
                SSO_GET_USER_IDCompletedEventHandler found = this.SSO_GET_USER_IDCompletedHandler;
                do
                {
                    snapshot = found;
                    SSO_GET_USER_IDCompletedEventHandler updated = (SSO_GET_USER_IDCompletedEventHandler) Delegate.Remove(snapshot, value);
                    found = Interlocked.CompareExchange<SSO_GET_USER_IDCompletedEventHandler>(ref this.SSO_GET_USER_IDCompletedHandler, updated, snapshot);
                }
                while (found != snapshot);
            }
        }

        /// <summary>
        /// Same lock-free pattern, applied to SSO_User_RelationAddlocationidCompletedHandler.
        /// </summary>
        public event SSO_User_RelationAddlocationidCompletedEventHandler SSO_User_RelationAddlocationidCompleted
        {
            // Because updated is built from snapshot and not from a fresh read of the field, a
            // successful exchange writes exactly the list this pass saw plus value.
            add
            {
                SSO_User_RelationAddlocationidCompletedEventHandler snapshot;
                SSO_User_RelationAddlocationidCompletedEventHandler found = this.SSO_User_RelationAddlocationidCompletedHandler;
                do
                {
                    snapshot = found;
                    SSO_User_RelationAddlocationidCompletedEventHandler updated = (SSO_User_RelationAddlocationidCompletedEventHandler) Delegate.Combine(snapshot, value);
                    found = Interlocked.CompareExchange<SSO_User_RelationAddlocationidCompletedEventHandler>(ref this.SSO_User_RelationAddlocationidCompletedHandler, updated, snapshot);
                }
                while (found != snapshot);
            }
            // As in the add accessor, this loop body does nothing visible before the exchange, so
            // running it again after a failure is harmless.
            remove
            {
                SSO_User_RelationAddlocationidCompletedEventHandler snapshot;
                SSO_User_RelationAddlocationidCompletedEventHandler found = this.SSO_User_RelationAddlocationidCompletedHandler;
                do
                {
                    snapshot = found;
                    SSO_User_RelationAddlocationidCompletedEventHandler updated = (SSO_User_RelationAddlocationidCompletedEventHandler) Delegate.Remove(snapshot, value);
                    found = Interlocked.CompareExchange<SSO_User_RelationAddlocationidCompletedEventHandler>(ref this.SSO_User_RelationAddlocationidCompletedHandler, updated, snapshot);
                }
                while (found != snapshot);
            }
        }

        /// <summary>
        /// Same compare-and-swap loop, applied to SSO_User_RelationCompletedHandler.
        /// </summary>
        public event SSO_User_RelationCompletedEventHandler SSO_User_RelationCompleted
        {
            // Without contention this accessor reads SSO_User_RelationCompletedHandler once and
            // performs one exchange. The body repeats only when the exchange reports a different
            // value.
            add
            {
                SSO_User_RelationCompletedEventHandler snapshot;
                SSO_User_RelationCompletedEventHandler found = this.SSO_User_RelationCompletedHandler;
                do
                {
                    snapshot = found;
                    SSO_User_RelationCompletedEventHandler updated = (SSO_User_RelationCompletedEventHandler) Delegate.Combine(snapshot, value);
                    found = Interlocked.CompareExchange<SSO_User_RelationCompletedEventHandler>(ref this.SSO_User_RelationCompletedHandler, updated, snapshot);
                }
                while (found != snapshot);
            }
            // Example: the field holds A+B, and this thread removes A while another removes B. If
            // B's removal lands first, the field becomes A and this exchange fails. The retry
            // removes A from A and publishes null.
            remove
            {
                SSO_User_RelationCompletedEventHandler snapshot;
                SSO_User_RelationCompletedEventHandler found = this.SSO_User_RelationCompletedHandler;
                do
                {
                    snapshot = found;
                    SSO_User_RelationCompletedEventHandler updated = (SSO_User_RelationCompletedEventHandler) Delegate.Remove(snapshot, value);
                    found = Interlocked.CompareExchange<SSO_User_RelationCompletedEventHandler>(ref this.SSO_User_RelationCompletedHandler, updated, snapshot);
                }
                while (found != snapshot);
            }
        }

        /// <summary>
        /// Same lock-free subscription pattern, applied to UpdatePasswordCompletedHandler.
        /// </summary>
        public event UpdatePasswordCompletedEventHandler UpdatePasswordCompleted
        {
            // When the event had no subscribers, updated is the caller's own delegate object, so
            // after the first add UpdatePasswordCompletedHandler refers to value itself.
            add
            {
                UpdatePasswordCompletedEventHandler snapshot;
                UpdatePasswordCompletedEventHandler found = this.UpdatePasswordCompletedHandler;
                do
                {
                    snapshot = found;
                    UpdatePasswordCompletedEventHandler updated = (UpdatePasswordCompletedEventHandler) Delegate.Combine(snapshot, value);
                    found = Interlocked.CompareExchange<UpdatePasswordCompletedEventHandler>(ref this.UpdatePasswordCompletedHandler, updated, snapshot);
                }
                while (found != snapshot);
            }
            remove
            {
                UpdatePasswordCompletedEventHandler snapshot;
                UpdatePasswordCompletedEventHandler found = this.UpdatePasswordCompletedHandler;
                do
                {
                    snapshot = found;
                    UpdatePasswordCompletedEventHandler updated = (UpdatePasswordCompletedEventHandler) Delegate.Remove(snapshot, value);
                    found = Interlocked.CompareExchange<UpdatePasswordCompletedEventHandler>(ref this.UpdatePasswordCompletedHandler, updated, snapshot);
                }
                while (found != snapshot);
            }
        }

        /// <summary>
        /// Same retry loop, applied to UpdateSSOUserCompletedHandler. Like every event here, a handler must be removed as many
        /// times as it was added before it stops being called.
        /// </summary>
        public event UpdateSSOUserCompletedEventHandler UpdateSSOUserCompleted
        {
            // These steps match every other event here. A variant that assigned
            // UpdateSSOUserCompletedHandler directly could lose a handler that another thread
            // published at the same moment.
            add
            {
                UpdateSSOUserCompletedEventHandler snapshot;
                UpdateSSOUserCompletedEventHandler found = this.UpdateSSOUserCompletedHandler;
                do
                {
                    snapshot = found;
                    UpdateSSOUserCompletedEventHandler updated = (UpdateSSOUserCompletedEventHandler) Delegate.Combine(snapshot, value);
                    found = Interlocked.CompareExchange<UpdateSSOUserCompletedEventHandler>(ref this.UpdateSSOUserCompletedHandler, updated, snapshot);
                }
                while (found != snapshot);
            }
            // The loop ends with the field holding updated from this call's last pass, unless
            // another thread has written it since.
            remove
            {
                UpdateSSOUserCompletedEventHandler snapshot;
                UpdateSSOUserCompletedEventHandler found = this.UpdateSSOUserCompletedHandler;
                do
                {
                    snapshot = found;
                    UpdateSSOUserCompletedEventHandler updated = (UpdateSSOUserCompletedEventHandler) Delegate.Remove(snapshot, value);
                    found = Interlocked.CompareExchange<UpdateSSOUserCompletedEventHandler>(ref this.UpdateSSOUserCompletedHandler, updated, snapshot);
                }
                while (found != snapshot);
            }
        }
    }
}
