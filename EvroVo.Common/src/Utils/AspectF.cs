/*
 * Runs work inside a chain of wrapping delegates, each given the next step as an Action it may
 * call or skip. Define starts an empty instance, Combine nests each new delegate inside the
 * earlier ones, and Do or Return runs the chain around the work.
 */
using System;
using System.Diagnostics;

namespace EvroVo.Common.Utils
{
    public class AspectF
    {
        public static AspectF Define
        {
            [DebuggerStepThrough]
            get { return new AspectF(); }
        }
        internal Action<Action> Chain = null;
        internal Delegate WorkDelegate;

        [DebuggerStepThrough]
        public AspectF Combine(Action<Action> newAspectDelegate)
        {
            if (Chain == null)
            {
                Chain = newAspectDelegate;
            }
            else
            {
                var existingChain = Chain;
                // After Combine(A).Combine(B), Do(w) calls A, A's action calls B, and B's action
                // calls w.
                Chain = (work =>
                {
                    existingChain(() => newAspectDelegate(work));
                });
            }
            return this;


        }

        [DebuggerStepThrough]
        public void Do(Action work)
        {
            if (Chain == null)
            {
                work();
                return;
            }
            else
            {
                Chain(work);
            }
        }

        [DebuggerStepThrough]
        public TReturnType Return<TReturnType>(Func<TReturnType> work)
        {
            WorkDelegate = work;
            if (Chain == null)
            {
                return work();
            }
            else
            {
                // Stays default if an aspect never calls its action.
                var returnValue = default(TReturnType);
                Chain(() => { returnValue = ((Func<TReturnType>)WorkDelegate)(); });
                return returnValue;
            }

        }
    }



}
