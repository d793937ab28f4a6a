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
        /// Subscribing and unsubscribing are lock-free. Each accessor retries a compare-and-swap
        /// until no other thread has changed the stored delegate between the read and the write.
        /// Without the retry, two threads subscribing at once could each combine onto the same old
        /// value, and one subscription would be lost.
        /// </summary>
        public event GET_USER_SYSTEMCompletedEventHandler GET_USER_SYSTEMCompleted
        {
            // Adding the same handler twice subscribes it twice. Delegate.Combine appends
            // duplicates, so that handler then runs twice per completion.
            add
            {
                GET_USER_SYSTEMCompletedEventHandler handler;
                // This is a snapshot only. Another thread may replace ba before the exchange
                // below, which is why the work sits inside a loop rather than being a plain
                // read-modify-write.
                GET_USER_SYSTEMCompletedEventHandler handler2 = this.ba;
                // The loop ends only when the value the exchange found in ba equals the snapshot
                // the new delegate was built from. That proves no concurrent change was
                // overwritten.
                do
                {
                    // The snapshot is re-taken from the value the failed exchange returned, so a
                    // retry builds on the latest list instead of reading the field again.
                    handler = handler2;
                    // Delegate.Combine never changes its arguments; it returns a new invocation
                    // list. If the snapshot is null, the result is just value. If value is null,
                    // the result is the snapshot, so the exchange stores the same reference and
                    // the loop exits on the first pass.
                    GET_USER_SYSTEMCompletedEventHandler handler3 = (GET_USER_SYSTEMCompletedEventHandler) Delegate.Combine(handler, value);
                    // CompareExchange writes handler3 only if ba still equals handler, and it
                    // always returns what ba held before the call. A return equal to handler means
                    // the write took effect.
                    handler2 = Interlocked.CompareExchange<GET_USER_SYSTEMCompletedEventHandler>(ref this.ba, handler3, handler);
                }
                while (handler2 != handler);
            }
            // Removal uses the same retry loop, so it cannot undo a subscription made concurrently
            // by another thread.
            remove
            {
                GET_USER_SYSTEMCompletedEventHandler handler;
                // As in add, this read is only a starting point; the exchange below decides
                // whether it was still current.
                GET_USER_SYSTEMCompletedEventHandler handler2 = this.ba;
                do
                {
                    handler = handler2;
                    // Delegate.Remove drops only the last occurrence of value. A handler added
                    // twice must be removed twice. Removing a handler that was never added returns
                    // the list unchanged, and removing the only handler yields null.
                    GET_USER_SYSTEMCompletedEventHandler handler3 = (GET_USER_SYSTEMCompletedEventHandler) Delegate.Remove(handler, value);
                    // The exchange succeeds only against the exact snapshot used, so the removal
                    // is retried if a subscription slipped in between.
                    handler2 = Interlocked.CompareExchange<GET_USER_SYSTEMCompletedEventHandler>(ref this.ba, handler3, handler);
                }
                while (handler2 != handler);
            }
        }

        /// <summary>
        /// Same lock-free compare-and-swap pattern as GET_USER_SYSTEMCompleted, applied to bc.
        /// Concurrent add and remove calls never lose each other's changes.
        /// </summary>
        public event GETUSER_IDAddLocationIDCompletedEventHandler GETUSER_IDAddLocationIDCompleted
        {
            add
            {
                GETUSER_IDAddLocationIDCompletedEventHandler handler;
                GETUSER_IDAddLocationIDCompletedEventHandler handler2 = this.bc;
                do
                {
                    handler = handler2;
                    // A null value leaves the list unchanged, and a repeated value is appended
                    // again.
                    GETUSER_IDAddLocationIDCompletedEventHandler handler3 = (GETUSER_IDAddLocationIDCompletedEventHandler) Delegate.Combine(handler, value);
                    // The loop repeats whenever bc changed after the snapshot was taken.
                    handler2 = Interlocked.CompareExchange<GETUSER_IDAddLocationIDCompletedEventHandler>(ref this.bc, handler3, handler);
                }
                while (handler2 != handler);
            }
            remove
            {
                GETUSER_IDAddLocationIDCompletedEventHandler handler;
                GETUSER_IDAddLocationIDCompletedEventHandler handler2 = this.bc;
                do
                {
                    handler = handler2;
                    // Only the last matching occurrence is removed. An unmatched value changes
                    // nothing.
                    GETUSER_IDAddLocationIDCompletedEventHandler handler3 = (GETUSER_IDAddLocationIDCompletedEventHandler) Delegate.Remove(handler, value);
                    handler2 = Interlocked.CompareExchange<GETUSER_IDAddLocationIDCompletedEventHandler>(ref this.bc, handler3, handler);
                }
                while (handler2 != handler);
            }
        }

        /// <summary>
        /// Same retry-until-unchanged subscription pattern, applied to bd.
        /// </summary>
        public event GET_NEXT_WEBSEBSERVICECompletedEventHandler GET_NEXT_WEBSEBSERVICECompleted
        {
            add
            {
                GET_NEXT_WEBSEBSERVICECompletedEventHandler handler;
                GET_NEXT_WEBSEBSERVICECompletedEventHandler handler2 = this.bd;
                do
                {
                    handler = handler2;
                    GET_NEXT_WEBSEBSERVICECompletedEventHandler handler3 = (GET_NEXT_WEBSEBSERVICECompletedEventHandler) Delegate.Combine(handler, value);
                    // The write to bd happens only if it still holds the snapshot. Otherwise the
                    // returned current value seeds the next attempt.
                    handler2 = Interlocked.CompareExchange<GET_NEXT_WEBSEBSERVICECompletedEventHandler>(ref this.bd, handler3, handler);
                }
                while (handler2 != handler);
            }
            remove
            {
                GET_NEXT_WEBSEBSERVICECompletedEventHandler handler;
                GET_NEXT_WEBSEBSERVICECompletedEventHandler handler2 = this.bd;
                do
                {
                    handler = handler2;
                    // Removing the final handler leaves null in bd.
                    GET_NEXT_WEBSEBSERVICECompletedEventHandler handler3 = (GET_NEXT_WEBSEBSERVICECompletedEventHandler) Delegate.Remove(handler, value);
                    handler2 = Interlocked.CompareExchange<GET_NEXT_WEBSEBSERVICECompletedEventHandler>(ref this.bd, handler3, handler);
                }
                while (handler2 != handler);
            }
        }

        /// <summary>
        /// Same lock-free pattern, applied to bg. Each accessor builds a new delegate and never
        /// edits the existing one in place.
        /// </summary>
        public event GetChildrenNodesCompletedEventHandler GetChildrenNodesCompleted
        {
            add
            {
                GetChildrenNodesCompletedEventHandler handler;
                GetChildrenNodesCompletedEventHandler handler2 = this.bg;
                do
                {
                    handler = handler2;
                    GetChildrenNodesCompletedEventHandler handler3 = (GetChildrenNodesCompletedEventHandler) Delegate.Combine(handler, value);
                    // The retry condition compares references. An equal but distinct list still
                    // forces another pass.
                    handler2 = Interlocked.CompareExchange<GetChildrenNodesCompletedEventHandler>(ref this.bg, handler3, handler);
                }
                while (handler2 != handler);
            }
            remove
            {
                GetChildrenNodesCompletedEventHandler handler;
                GetChildrenNodesCompletedEventHandler handler2 = this.bg;
                do
                {
                    handler = handler2;
                    // Removal order mirrors addition: the most recently added duplicate goes
                    // first.
                    GetChildrenNodesCompletedEventHandler handler3 = (GetChildrenNodesCompletedEventHandler) Delegate.Remove(handler, value);
                    handler2 = Interlocked.CompareExchange<GetChildrenNodesCompletedEventHandler>(ref this.bg, handler3, handler);
                }
                while (handler2 != handler);
            }
        }

        /// <summary>
        /// Same compare-and-swap loop, applied to bl.
        /// </summary>
        public event GetLocationIDOfNodeCompletedEventHandler GetLocationIDOfNodeCompleted
        {
            add
            {
                GetLocationIDOfNodeCompletedEventHandler handler;
                GetLocationIDOfNodeCompletedEventHandler handler2 = this.bl;
                do
                {
                    handler = handler2;
                    GetLocationIDOfNodeCompletedEventHandler handler3 = (GetLocationIDOfNodeCompletedEventHandler) Delegate.Combine(handler, value);
                    // The write succeeds only if bl is unchanged since the snapshot.
                    handler2 = Interlocked.CompareExchange<GetLocationIDOfNodeCompletedEventHandler>(ref this.bl, handler3, handler);
                }
                while (handler2 != handler);
            }
            remove
            {
                GetLocationIDOfNodeCompletedEventHandler handler;
                GetLocationIDOfNodeCompletedEventHandler handler2 = this.bl;
                do
                {
                    handler = handler2;
                    // An unsubscribe for a handler that is not present is a no-op but still goes
                    // through the exchange.
                    GetLocationIDOfNodeCompletedEventHandler handler3 = (GetLocationIDOfNodeCompletedEventHandler) Delegate.Remove(handler, value);
                    handler2 = Interlocked.CompareExchange<GetLocationIDOfNodeCompletedEventHandler>(ref this.bl, handler3, handler);
                }
                while (handler2 != handler);
            }
        }

        /// <summary>
        /// Same lock-free subscription pattern, applied to bf.
        /// </summary>
        public event GetNodeByTypeCompletedEventHandler GetNodeByTypeCompleted
        {
            add
            {
                GetNodeByTypeCompletedEventHandler handler;
                GetNodeByTypeCompletedEventHandler handler2 = this.bf;
                do
                {
                    handler = handler2;
                    GetNodeByTypeCompletedEventHandler handler3 = (GetNodeByTypeCompletedEventHandler) Delegate.Combine(handler, value);
                    // On a lost race, the value returned here becomes the next snapshot.
                    handler2 = Interlocked.CompareExchange<GetNodeByTypeCompletedEventHandler>(ref this.bf, handler3, handler);
                }
                while (handler2 != handler);
            }
            remove
            {
                GetNodeByTypeCompletedEventHandler handler;
                GetNodeByTypeCompletedEventHandler handler2 = this.bf;
                do
                {
                    handler = handler2;
                    // After the last handler is removed, bf holds null.
                    GetNodeByTypeCompletedEventHandler handler3 = (GetNodeByTypeCompletedEventHandler) Delegate.Remove(handler, value);
                    handler2 = Interlocked.CompareExchange<GetNodeByTypeCompletedEventHandler>(ref this.bf, handler3, handler);
                }
                while (handler2 != handler);
            }
        }

        /// <summary>
        /// Same retry loop, applied to be.
        /// </summary>
        public event GetNodesCompletedEventHandler GetNodesCompleted
        {
            add
            {
                GetNodesCompletedEventHandler handler;
                GetNodesCompletedEventHandler handler2 = this.be;
                do
                {
                    handler = handler2;
                    GetNodesCompletedEventHandler handler3 = (GetNodesCompletedEventHandler) Delegate.Combine(handler, value);
                    // The exchange is the only write to be in this accessor, so a failed attempt
                    // leaves the field untouched.
                    handler2 = Interlocked.CompareExchange<GetNodesCompletedEventHandler>(ref this.be, handler3, handler);
                }
                while (handler2 != handler);
            }
            remove
            {
                GetNodesCompletedEventHandler handler;
                GetNodesCompletedEventHandler handler2 = this.be;
                do
                {
                    handler = handler2;
                    GetNodesCompletedEventHandler handler3 = (GetNodesCompletedEventHandler) Delegate.Remove(handler, value);
                    handler2 = Interlocked.CompareExchange<GetNodesCompletedEventHandler>(ref this.be, handler3, handler);
                }
                while (handler2 != handler);
            }
        }

        /// <summary>
        /// Same lock-free pattern, applied to bh.
        /// </summary>
        public event GetPageCompletedEventHandler GetPageCompleted
        {
            add
            {
                GetPageCompletedEventHandler handler;
                GetPageCompletedEventHandler handler2 = this.bh;
                do
                {
                    handler = handler2;
                    GetPageCompletedEventHandler handler3 = (GetPageCompletedEventHandler) Delegate.Combine(handler, value);
                    // The loop repeats until the exchange confirms bh still held the snapshot.
                    handler2 = Interlocked.CompareExchange<GetPageCompletedEventHandler>(ref this.bh, handler3, handler);
                }
                while (handler2 != handler);
            }
            remove
            {
                GetPageCompletedEventHandler handler;
                GetPageCompletedEventHandler handler2 = this.bh;
                do
                {
                    handler = handler2;
                    GetPageCompletedEventHandler handler3 = (GetPageCompletedEventHandler) Delegate.Remove(handler, value);
                    handler2 = Interlocked.CompareExchange<GetPageCompletedEventHandler>(ref this.bh, handler3, handler);
                }
                while (handler2 != handler);
            }
        }

        /// <summary>
        /// Same compare-and-swap subscription loop, applied to bi.
        /// </summary>
        public event GetPageAddLocationIDCompletedEventHandler GetPageAddLocationIDCompleted
        {
            add
            {
                GetPageAddLocationIDCompletedEventHandler handler;
                GetPageAddLocationIDCompletedEventHandler handler2 = this.bi;
                do
                {
                    handler = handler2;
                    GetPageAddLocationIDCompletedEventHandler handler3 = (GetPageAddLocationIDCompletedEventHandler) Delegate.Combine(handler, value);
                    handler2 = Interlocked.CompareExchange<GetPageAddLocationIDCompletedEventHandler>(ref this.bi, handler3, handler);
                }
                while (handler2 != handler);
            }
            remove
            {
                GetPageAddLocationIDCompletedEventHandler handler;
                GetPageAddLocationIDCompletedEventHandler handler2 = this.bi;
                do
                {
                    handler = handler2;
                    // Duplicates must be removed once per subscription.
                    GetPageAddLocationIDCompletedEventHandler handler3 = (GetPageAddLocationIDCompletedEventHandler) Delegate.Remove(handler, value);
                    handler2 = Interlocked.CompareExchange<GetPageAddLocationIDCompletedEventHandler>(ref this.bi, handler3, handler);
                }
                while (handler2 != handler);
            }
        }

        /// <summary>
        /// Same lock-free pattern, applied to br.
        /// </summary>
        public event GetRoleIDListCompletedEventHandler GetRoleIDListCompleted
        {
            add
            {
                GetRoleIDListCompletedEventHandler handler;
                GetRoleIDListCompletedEventHandler handler2 = this.br;
                do
                {
                    handler = handler2;
                    GetRoleIDListCompletedEventHandler handler3 = (GetRoleIDListCompletedEventHandler) Delegate.Combine(handler, value);
                    // A concurrent change to br causes one more pass with the fresh value.
                    handler2 = Interlocked.CompareExchange<GetRoleIDListCompletedEventHandler>(ref this.br, handler3, handler);
                }
                while (handler2 != handler);
            }
            remove
            {
                GetRoleIDListCompletedEventHandler handler;
                GetRoleIDListCompletedEventHandler handler2 = this.br;
                do
                {
                    handler = handler2;
                    GetRoleIDListCompletedEventHandler handler3 = (GetRoleIDListCompletedEventHandler) Delegate.Remove(handler, value);
                    handler2 = Interlocked.CompareExchange<GetRoleIDListCompletedEventHandler>(ref this.br, handler3, handler);
                }
                while (handler2 != handler);
            }
        }

        /// <summary>
        /// Same retry loop, applied to bq.
        /// </summary>
        public event GetRoleInfoListCompletedEventHandler GetRoleInfoListCompleted
        {
            add
            {
                GetRoleInfoListCompletedEventHandler handler;
                GetRoleInfoListCompletedEventHandler handler2 = this.bq;
                do
                {
                    handler = handler2;
                    GetRoleInfoListCompletedEventHandler handler3 = (GetRoleInfoListCompletedEventHandler) Delegate.Combine(handler, value);
                    handler2 = Interlocked.CompareExchange<GetRoleInfoListCompletedEventHandler>(ref this.bq, handler3, handler);
                }
                while (handler2 != handler);
            }
            remove
            {
                GetRoleInfoListCompletedEventHandler handler;
                GetRoleInfoListCompletedEventHandler handler2 = this.bq;
                do
                {
                    handler = handler2;
                    GetRoleInfoListCompletedEventHandler handler3 = (GetRoleInfoListCompletedEventHandler) Delegate.Remove(handler, value);
                    handler2 = Interlocked.CompareExchange<GetRoleInfoListCompletedEventHandler>(ref this.bq, handler3, handler);
                }
                while (handler2 != handler);
            }
        }

        /// <summary>
        /// Same lock-free subscription pattern, applied to bj.
        /// </summary>
        public event GetRoleListAddtionIDCompletedEventHandler GetRoleListAddtionIDCompleted
        {
            add
            {
                GetRoleListAddtionIDCompletedEventHandler handler;
                GetRoleListAddtionIDCompletedEventHandler handler2 = this.bj;
                do
                {
                    handler = handler2;
                    GetRoleListAddtionIDCompletedEventHandler handler3 = (GetRoleListAddtionIDCompletedEventHandler) Delegate.Combine(handler, value);
                    handler2 = Interlocked.CompareExchange<GetRoleListAddtionIDCompletedEventHandler>(ref this.bj, handler3, handler);
                }
                while (handler2 != handler);
            }
            remove
            {
                GetRoleListAddtionIDCompletedEventHandler handler;
                GetRoleListAddtionIDCompletedEventHandler handler2 = this.bj;
                do
                {
                    handler = handler2;
                    GetRoleListAddtionIDCompletedEventHandler handler3 = (GetRoleListAddtionIDCompletedEventHandler) Delegate.Remove(handler, value);
                    handler2 = Interlocked.CompareExchange<GetRoleListAddtionIDCompletedEventHandler>(ref this.bj, handler3, handler);
                }
                while (handler2 != handler);
            }
        }

        /// <summary>
        /// Same compare-and-swap loop, applied to bk.
        /// </summary>
        public event GetRoleListCompletedEventHandler GetRoleListCompleted
        {
            add
            {
                GetRoleListCompletedEventHandler handler;
                GetRoleListCompletedEventHandler handler2 = this.bk;
                do
                {
                    handler = handler2;
                    GetRoleListCompletedEventHandler handler3 = (GetRoleListCompletedEventHandler) Delegate.Combine(handler, value);
                    handler2 = Interlocked.CompareExchange<GetRoleListCompletedEventHandler>(ref this.bk, handler3, handler);
                }
                while (handler2 != handler);
            }
            remove
            {
                GetRoleListCompletedEventHandler handler;
                GetRoleListCompletedEventHandler handler2 = this.bk;
                do
                {
                    handler = handler2;
                    GetRoleListCompletedEventHandler handler3 = (GetRoleListCompletedEventHandler) Delegate.Remove(handler, value);
                    handler2 = Interlocked.CompareExchange<GetRoleListCompletedEventHandler>(ref this.bk, handler3, handler);
                }
                while (handler2 != handler);
            }
        }

        /// <summary>
        /// Same lock-free pattern, applied to bs.
        /// </summary>
        public event GetNodeRoleNameLstCompletedEventHandler GetNodeRoleNameLstCompleted
        {
            add
            {
                GetNodeRoleNameLstCompletedEventHandler handler;
                GetNodeRoleNameLstCompletedEventHandler handler2 = this.bs;
                do
                {
                    handler = handler2;
                    GetNodeRoleNameLstCompletedEventHandler handler3 = (GetNodeRoleNameLstCompletedEventHandler) Delegate.Combine(handler, value);
                    handler2 = Interlocked.CompareExchange<GetNodeRoleNameLstCompletedEventHandler>(ref this.bs, handler3, handler);
                }
                while (handler2 != handler);
            }
            remove
            {
                GetNodeRoleNameLstCompletedEventHandler handler;
                GetNodeRoleNameLstCompletedEventHandler handler2 = this.bs;
                do
                {
                    handler = handler2;
                    GetNodeRoleNameLstCompletedEventHandler handler3 = (GetNodeRoleNameLstCompletedEventHandler) Delegate.Remove(handler, value);
                    handler2 = Interlocked.CompareExchange<GetNodeRoleNameLstCompletedEventHandler>(ref this.bs, handler3, handler);
                }
                while (handler2 != handler);
            }
        }

        /// <summary>
        /// Same retry-until-unchanged pattern, applied to ca.
        /// </summary>
        public event GetPageBAP_GROUPSSortAddLocationIDCompletedEventHandler GetPageBAP_GROUPSSortAddLocationIDCompleted
        {
            add
            {
                GetPageBAP_GROUPSSortAddLocationIDCompletedEventHandler handler;
                GetPageBAP_GROUPSSortAddLocationIDCompletedEventHandler handler2 = this.ca;
                do
                {
                    handler = handler2;
                    GetPageBAP_GROUPSSortAddLocationIDCompletedEventHandler handler3 = (GetPageBAP_GROUPSSortAddLocationIDCompletedEventHandler) Delegate.Combine(handler, value);
                    handler2 = Interlocked.CompareExchange<GetPageBAP_GROUPSSortAddLocationIDCompletedEventHandler>(ref this.ca, handler3, handler);
                }
                while (handler2 != handler);
            }
            remove
            {
                GetPageBAP_GROUPSSortAddLocationIDCompletedEventHandler handler;
                GetPageBAP_GROUPSSortAddLocationIDCompletedEventHandler handler2 = this.ca;
                do
                {
                    handler = handler2;
                    GetPageBAP_GROUPSSortAddLocationIDCompletedEventHandler handler3 = (GetPageBAP_GROUPSSortAddLocationIDCompletedEventHandler) Delegate.Remove(handler, value);
                    handler2 = Interlocked.CompareExchange<GetPageBAP_GROUPSSortAddLocationIDCompletedEventHandler>(ref this.ca, handler3, handler);
                }
                while (handler2 != handler);
            }
        }

        /// <summary>
        /// Same compare-and-swap loop, applied to bz.
        /// </summary>
        public event GetPageBAP_GROUPSSortCompletedEventHandler GetPageBAP_GROUPSSortCompleted
        {
            add
            {
                GetPageBAP_GROUPSSortCompletedEventHandler handler;
                GetPageBAP_GROUPSSortCompletedEventHandler handler2 = this.bz;
                do
                {
                    handler = handler2;
                    GetPageBAP_GROUPSSortCompletedEventHandler handler3 = (GetPageBAP_GROUPSSortCompletedEventHandler) Delegate.Combine(handler, value);
                    handler2 = Interlocked.CompareExchange<GetPageBAP_GROUPSSortCompletedEventHandler>(ref this.bz, handler3, handler);
                }
                while (handler2 != handler);
            }
            remove
            {
                GetPageBAP_GROUPSSortCompletedEventHandler handler;
                GetPageBAP_GROUPSSortCompletedEventHandler handler2 = this.bz;
                do
                {
                    handler = handler2;
                    GetPageBAP_GROUPSSortCompletedEventHandler handler3 = (GetPageBAP_GROUPSSortCompletedEventHandler) Delegate.Remove(handler, value);
                    handler2 = Interlocked.CompareExchange<GetPageBAP_GROUPSSortCompletedEventHandler>(ref this.bz, handler3, handler);
                }
                while (handler2 != handler);
            }
        }

        /// <summary>
        /// Same lock-free subscription pattern, applied to bn. Concurrent subscribers are never
        /// dropped.
        /// </summary>
        public event CACheckUserCompletedEventHandler CACheckUserCompleted
        {
            add
            {
                CACheckUserCompletedEventHandler handler;
                CACheckUserCompletedEventHandler handler2 = this.bn;
                do
                {
                    handler = handler2;
                    CACheckUserCompletedEventHandler handler3 = (CACheckUserCompletedEventHandler) Delegate.Combine(handler, value);
                    handler2 = Interlocked.CompareExchange<CACheckUserCompletedEventHandler>(ref this.bn, handler3, handler);
                }
                while (handler2 != handler);
            }
            remove
            {
                CACheckUserCompletedEventHandler handler;
                CACheckUserCompletedEventHandler handler2 = this.bn;
                do
                {
                    handler = handler2;
                    CACheckUserCompletedEventHandler handler3 = (CACheckUserCompletedEventHandler) Delegate.Remove(handler, value);
                    handler2 = Interlocked.CompareExchange<CACheckUserCompletedEventHandler>(ref this.bn, handler3, handler);
                }
                while (handler2 != handler);
            }
        }

        /// <summary>
        /// Same retry loop, applied to bw.
        /// </summary>
        public event DELETE_BAP_USERCompletedEventHandler DELETE_BAP_USERCompleted
        {
            add
            {
                DELETE_BAP_USERCompletedEventHandler handler;
                DELETE_BAP_USERCompletedEventHandler handler2 = this.bw;
                do
                {
                    handler = handler2;
                    DELETE_BAP_USERCompletedEventHandler handler3 = (DELETE_BAP_USERCompletedEventHandler) Delegate.Combine(handler, value);
                    handler2 = Interlocked.CompareExchange<DELETE_BAP_USERCompletedEventHandler>(ref this.bw, handler3, handler);
                }
                while (handler2 != handler);
            }
            remove
            {
                DELETE_BAP_USERCompletedEventHandler handler;
                DELETE_BAP_USERCompletedEventHandler handler2 = this.bw;
                do
                {
                    handler = handler2;
                    DELETE_BAP_USERCompletedEventHandler handler3 = (DELETE_BAP_USERCompletedEventHandler) Delegate.Remove(handler, value);
                    handler2 = Interlocked.CompareExchange<DELETE_BAP_USERCompletedEventHandler>(ref this.bw, handler3, handler);
                }
                while (handler2 != handler);
            }
        }

        /// <summary>
        /// Same lock-free pattern, applied to bx.
        /// </summary>
        public event DELETE_BAP_USERAddLocationIDCompletedEventHandler DELETE_BAP_USERAddLocationIDCompleted
        {
            add
            {
                DELETE_BAP_USERAddLocationIDCompletedEventHandler handler;
                DELETE_BAP_USERAddLocationIDCompletedEventHandler handler2 = this.bx;
                do
                {
                    handler = handler2;
                    DELETE_BAP_USERAddLocationIDCompletedEventHandler handler3 = (DELETE_BAP_USERAddLocationIDCompletedEventHandler) Delegate.Combine(handler, value);
                    handler2 = Interlocked.CompareExchange<DELETE_BAP_USERAddLocationIDCompletedEventHandler>(ref this.bx, handler3, handler);
                }
                while (handler2 != handler);
            }
            remove
            {
                DELETE_BAP_USERAddLocationIDCompletedEventHandler handler;
                DELETE_BAP_USERAddLocationIDCompletedEventHandler handler2 = this.bx;
                do
                {
                    handler = handler2;
                    DELETE_BAP_USERAddLocationIDCompletedEventHandler handler3 = (DELETE_BAP_USERAddLocationIDCompletedEventHandler) Delegate.Remove(handler, value);
                    handler2 = Interlocked.CompareExchange<DELETE_BAP_USERAddLocationIDCompletedEventHandler>(ref this.bx, handler3, handler);
                }
                while (handler2 != handler);
            }
        }

        /// <summary>
        /// Same compare-and-swap loop, applied to bm.
        /// </summary>
        public event GetALLUserRelationOfRoleCompletedEventHandler GetALLUserRelationOfRoleCompleted
        {
            add
            {
                GetALLUserRelationOfRoleCompletedEventHandler handler;
                GetALLUserRelationOfRoleCompletedEventHandler handler2 = this.bm;
                do
                {
                    handler = handler2;
                    GetALLUserRelationOfRoleCompletedEventHandler handler3 = (GetALLUserRelationOfRoleCompletedEventHandler) Delegate.Combine(handler, value);
                    handler2 = Interlocked.CompareExchange<GetALLUserRelationOfRoleCompletedEventHandler>(ref this.bm, handler3, handler);
                }
                while (handler2 != handler);
            }
            remove
            {
                GetALLUserRelationOfRoleCompletedEventHandler handler;
                GetALLUserRelationOfRoleCompletedEventHandler handler2 = this.bm;
                do
                {
                    handler = handler2;
                    GetALLUserRelationOfRoleCompletedEventHandler handler3 = (GetALLUserRelationOfRoleCompletedEventHandler) Delegate.Remove(handler, value);
                    handler2 = Interlocked.CompareExchange<GetALLUserRelationOfRoleCompletedEventHandler>(ref this.bm, handler3, handler);
                }
                while (handler2 != handler);
            }
        }

        /// <summary>
        /// Same lock-free subscription pattern, applied to bt.
        /// </summary>
        public event InsertSSOUserCompletedEventHandler InsertSSOUserCompleted
        {
            add
            {
                InsertSSOUserCompletedEventHandler handler;
                InsertSSOUserCompletedEventHandler handler2 = this.bt;
                do
                {
                    handler = handler2;
                    InsertSSOUserCompletedEventHandler handler3 = (InsertSSOUserCompletedEventHandler) Delegate.Combine(handler, value);
                    handler2 = Interlocked.CompareExchange<InsertSSOUserCompletedEventHandler>(ref this.bt, handler3, handler);
                }
                while (handler2 != handler);
            }
            remove
            {
                InsertSSOUserCompletedEventHandler handler;
                InsertSSOUserCompletedEventHandler handler2 = this.bt;
                do
                {
                    handler = handler2;
                    InsertSSOUserCompletedEventHandler handler3 = (InsertSSOUserCompletedEventHandler) Delegate.Remove(handler, value);
                    handler2 = Interlocked.CompareExchange<InsertSSOUserCompletedEventHandler>(ref this.bt, handler3, handler);
                }
                while (handler2 != handler);
            }
        }

        /// <summary>
        /// Same retry loop, applied to bb.
        /// </summary>
        public event SSO_GET_USER_IDCompletedEventHandler SSO_GET_USER_IDCompleted
        {
            add
            {
                SSO_GET_USER_IDCompletedEventHandler handler;
                SSO_GET_USER_IDCompletedEventHandler handler2 = this.bb;
                do
                {
                    handler = handler2;
                    SSO_GET_USER_IDCompletedEventHandler handler3 = (SSO_GET_USER_IDCompletedEventHandler) Delegate.Combine(handler, value);
                    handler2 = Interlocked.CompareExchange<SSO_GET_USER_IDCompletedEventHandler>(ref this.bb, handler3, handler);
                }
                while (handler2 != handler);
            }
            remove
            {
                SSO_GET_USER_IDCompletedEventHandler handler;
                SSO_GET_USER_IDCompletedEventHandler handler2 = this.bb;
                do
                {
                    handler = handler2;
                    SSO_GET_USER_IDCompletedEventHandler handler3 = (SSO_GET_USER_IDCompletedEventHandler) Delegate.Remove(handler, value);
                    handler2 = Interlocked.CompareExchange<SSO_GET_USER_IDCompletedEventHandler>(ref this.bb, handler3, handler);
                }
                while (handler2 != handler);
            }
        }

        /// <summary>
        /// Same lock-free pattern, applied to bp.
        /// </summary>
        public event SSO_User_RelationAddlocationidCompletedEventHandler SSO_User_RelationAddlocationidCompleted
        {
            add
            {
                SSO_User_RelationAddlocationidCompletedEventHandler handler;
                SSO_User_RelationAddlocationidCompletedEventHandler handler2 = this.bp;
                do
                {
                    handler = handler2;
                    SSO_User_RelationAddlocationidCompletedEventHandler handler3 = (SSO_User_RelationAddlocationidCompletedEventHandler) Delegate.Combine(handler, value);
                    handler2 = Interlocked.CompareExchange<SSO_User_RelationAddlocationidCompletedEventHandler>(ref this.bp, handler3, handler);
                }
                while (handler2 != handler);
            }
            remove
            {
                SSO_User_RelationAddlocationidCompletedEventHandler handler;
                SSO_User_RelationAddlocationidCompletedEventHandler handler2 = this.bp;
                do
                {
                    handler = handler2;
                    SSO_User_RelationAddlocationidCompletedEventHandler handler3 = (SSO_User_RelationAddlocationidCompletedEventHandler) Delegate.Remove(handler, value);
                    handler2 = Interlocked.CompareExchange<SSO_User_RelationAddlocationidCompletedEventHandler>(ref this.bp, handler3, handler);
                }
                while (handler2 != handler);
            }
        }

        /// <summary>
        /// Same compare-and-swap loop, applied to bo.
        /// </summary>
        public event SSO_User_RelationCompletedEventHandler SSO_User_RelationCompleted
        {
            add
            {
                SSO_User_RelationCompletedEventHandler handler;
                SSO_User_RelationCompletedEventHandler handler2 = this.bo;
                do
                {
                    handler = handler2;
                    SSO_User_RelationCompletedEventHandler handler3 = (SSO_User_RelationCompletedEventHandler) Delegate.Combine(handler, value);
                    handler2 = Interlocked.CompareExchange<SSO_User_RelationCompletedEventHandler>(ref this.bo, handler3, handler);
                }
                while (handler2 != handler);
            }
            remove
            {
                SSO_User_RelationCompletedEventHandler handler;
                SSO_User_RelationCompletedEventHandler handler2 = this.bo;
                do
                {
                    handler = handler2;
                    SSO_User_RelationCompletedEventHandler handler3 = (SSO_User_RelationCompletedEventHandler) Delegate.Remove(handler, value);
                    handler2 = Interlocked.CompareExchange<SSO_User_RelationCompletedEventHandler>(ref this.bo, handler3, handler);
                }
                while (handler2 != handler);
            }
        }

        /// <summary>
        /// Same lock-free subscription pattern, applied to bv.
        /// </summary>
        public event UpdatePasswordCompletedEventHandler UpdatePasswordCompleted
        {
            add
            {
                UpdatePasswordCompletedEventHandler handler;
                UpdatePasswordCompletedEventHandler handler2 = this.bv;
                do
                {
                    handler = handler2;
                    UpdatePasswordCompletedEventHandler handler3 = (UpdatePasswordCompletedEventHandler) Delegate.Combine(handler, value);
                    handler2 = Interlocked.CompareExchange<UpdatePasswordCompletedEventHandler>(ref this.bv, handler3, handler);
                }
                while (handler2 != handler);
            }
            remove
            {
                UpdatePasswordCompletedEventHandler handler;
                UpdatePasswordCompletedEventHandler handler2 = this.bv;
                do
                {
                    handler = handler2;
                    UpdatePasswordCompletedEventHandler handler3 = (UpdatePasswordCompletedEventHandler) Delegate.Remove(handler, value);
                    handler2 = Interlocked.CompareExchange<UpdatePasswordCompletedEventHandler>(ref this.bv, handler3, handler);
                }
                while (handler2 != handler);
            }
        }

        /// <summary>
        /// Same retry loop, applied to bu. Like every event here, a handler must be removed as many
        /// times as it was added before it stops being called.
        /// </summary>
        public event UpdateSSOUserCompletedEventHandler UpdateSSOUserCompleted
        {
            add
            {
                UpdateSSOUserCompletedEventHandler handler;
                UpdateSSOUserCompletedEventHandler handler2 = this.bu;
                do
                {
                    handler = handler2;
                    UpdateSSOUserCompletedEventHandler handler3 = (UpdateSSOUserCompletedEventHandler) Delegate.Combine(handler, value);
                    handler2 = Interlocked.CompareExchange<UpdateSSOUserCompletedEventHandler>(ref this.bu, handler3, handler);
                }
                while (handler2 != handler);
            }
            remove
            {
                UpdateSSOUserCompletedEventHandler handler;
                UpdateSSOUserCompletedEventHandler handler2 = this.bu;
                do
                {
                    handler = handler2;
                    UpdateSSOUserCompletedEventHandler handler3 = (UpdateSSOUserCompletedEventHandler) Delegate.Remove(handler, value);
                    handler2 = Interlocked.CompareExchange<UpdateSSOUserCompletedEventHandler>(ref this.bu, handler3, handler);
                }
                while (handler2 != handler);
            }
        }
    }
}
