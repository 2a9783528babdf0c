/*
 * Wraps a delegate and its arguments in an object whose parameterless Proceed makes the call. This
 * lets the abstract CFuncCaller run any call of zero to six arguments through a single
 * ProceedInternal method. Each Proceed overload on CFuncCaller builds the matching proxy and
 * passes it on, and a subclass decides how and when ProceedInternal runs the proxy. Actions become
 * functions that return a new CNullType, so one generic path serves both.
 */
using System;
using System.Reflection.Emit;


namespace C2Common.Patterns
{
    /// <summary>
    /// Arguments are captured when the proxy is built and passed unchanged on each Proceed. A
    /// reference-type argument shares its object, so changes made to it before Proceed are seen by
    /// the call.
    /// </summary>
    public class CFuncProxy<TResult> : IFuncProxy<TResult>
    {
        Function<TResult> m_func;
        public CFuncProxy(Function<TResult> func) { m_func = func; }
        /// <summary>
        /// The delegate is called afresh on every Proceed, so a proxy can run more than once, each
        /// time with the same stored arguments.
        /// </summary>
        public TResult Proceed() { return m_func(); }
    }
    public class CFuncProxy<P1, TResult> : IFuncProxy<TResult>
    {
        Function<P1, TResult> m_func;
        P1 m_p1;
        public CFuncProxy(Function<P1, TResult> func, P1 p1) { m_func = func; m_p1 = p1; }
        public TResult Proceed() { return m_func(m_p1); }
    }
    public class CFuncProxy<P1, P2, TResult> : IFuncProxy<TResult>
    {
        Function<P1, P2, TResult> m_func;
        P1 m_p1;
        P2 m_p2;
        public CFuncProxy(Function<P1, P2, TResult> func, P1 p1, P2 p2) { m_func = func; m_p1 = p1; m_p2 = p2; }
        public TResult Proceed() { return m_func(m_p1, m_p2); }
    }
    public class CFuncProxy<P1, P2, P3, TResult> : IFuncProxy<TResult>
    {
        Function<P1, P2, P3, TResult> m_func;
        P1 m_p1;
        P2 m_p2;
        P3 m_p3;
        public CFuncProxy(Function<P1, P2, P3, TResult> func, P1 p1, P2 p2, P3 p3) { m_func = func; m_p1 = p1; m_p2 = p2; m_p3 = p3; }
        public TResult Proceed() { return m_func(m_p1, m_p2, m_p3); }
    }
    public class CFuncProxy<P1, P2, P3, P4, TResult> : IFuncProxy<TResult>
    {
        Function<P1, P2, P3, P4, TResult> m_func;
        P1 m_p1;
        P2 m_p2;
        P3 m_p3;
        P4 m_p4;
        public CFuncProxy(Function<P1, P2, P3, P4, TResult> func, P1 p1, P2 p2, P3 p3, P4 p4) { m_func = func; m_p1 = p1; m_p2 = p2; m_p3 = p3; m_p4 = p4; }
        public TResult Proceed() { return m_func(m_p1, m_p2, m_p3, m_p4); }
    }
    public class CFuncProxy<P1, P2, P3, P4, P5, TResult> : IFuncProxy<TResult>
    {
        Function<P1, P2, P3, P4, P5, TResult> m_func;
        P1 m_p1;
        P2 m_p2;
        P3 m_p3;
        P4 m_p4;
        P5 m_p5;
        public CFuncProxy(Function<P1, P2, P3, P4, P5, TResult> func, P1 p1, P2 p2, P3 p3, P4 p4, P5 p5) { m_func = func; m_p1 = p1; m_p2 = p2; m_p3 = p3; m_p4 = p4; m_p5 = p5; }
        public TResult Proceed() { return m_func(m_p1, m_p2, m_p3, m_p4, m_p5); }
    }
    public class CFuncProxy<P1, P2, P3, P4, P5, P6, TResult> : IFuncProxy<TResult>
    {
        Function<P1, P2, P3, P4, P5, P6, TResult> m_func;
        P1 m_p1;
        P2 m_p2;
        P3 m_p3;
        P4 m_p4;
        P5 m_p5;
        P6 m_p6;
        public CFuncProxy(Function<P1, P2, P3, P4, P5, P6, TResult> func, P1 p1, P2 p2, P3 p3, P4 p4, P5 p5, P6 p6) { m_func = func; m_p1 = p1; m_p2 = p2; m_p3 = p3; m_p4 = p4; m_p5 = p5; m_p6 = p6; }
        public TResult Proceed() { return m_func(m_p1, m_p2, m_p3, m_p4, m_p5, m_p6); }
    }
    /// <summary>
    /// A fresh CNullType is returned only after the action completes, in place of the result an
    /// action does not have.
    /// </summary>
    public class CActionProxy : IFuncProxy<CNullType>
    {
        Action m_func;
        public CActionProxy(Action func) { m_func = func; }
        public CNullType Proceed() { m_func(); return new CNullType(); }
    }
    public class CActionProxy<P1> : IFuncProxy<CNullType>
    {
        Action<P1> m_func;
        P1 m_p1;
        public CActionProxy(Action<P1> func, P1 p1) { m_func = func; m_p1 = p1; }
        public CNullType Proceed() { m_func(m_p1); return new CNullType(); }
    }
    public class CActionProxy<P1, P2> : IFuncProxy<CNullType>
    {
        Action<P1, P2> m_func;
        P1 m_p1;
        P2 m_p2;
        public CActionProxy(Action<P1, P2> func, P1 p1, P2 p2) { m_func = func; m_p1 = p1; m_p2 = p2; }
        public CNullType Proceed() { m_func(m_p1, m_p2); return new CNullType(); }
    }

    /// <summary>
    /// A subclass must call the proxy's Proceed for the wrapped delegate to run at all. If
    /// ProceedInternal returns without doing so, the action overloads do nothing and the function
    /// overloads return whatever the subclass returns.
    /// </summary>
    public abstract class CFuncCaller
    {
        protected abstract TResult ProceedInternal<TResult>(IFuncProxy<TResult> callable);

        /// <summary>
        /// The CNullType result is discarded, so callers of the action overloads get nothing back.
        /// </summary>
        public void Proceed(Action func)
        {
            ProceedInternal(new CActionProxy(func));
        }

        public void Proceed<P1>(Action<P1> func, P1 p1)
        {
            ProceedInternal(new CActionProxy<P1>(func, p1));
        }

        public void Proceed<P1, P2>(Action<P1, P2> func, P1 p1, P2 p2)
        {
            ProceedInternal(new CActionProxy<P1, P2>(func, p1, p2));
        }

        public TResult Proceed<TResult>(Function<TResult> func)
        {
            return ProceedInternal(new CFuncProxy<TResult>(func));
        }

        public TResult Proceed<P1, TResult>(Function<P1, TResult> func, P1 p1)
        {
            return ProceedInternal(new CFuncProxy<P1, TResult>(func, p1));
        }

        public TResult Proceed<P1, P2, TResult>(Function<P1, P2, TResult> func, P1 p1, P2 p2)
        {
            return ProceedInternal(new CFuncProxy<P1, P2, TResult>(func, p1, p2));
        }

        public TResult Proceed<P1, P2, P3, TResult>(Function<P1, P2, P3, TResult> func, P1 p1, P2 p2, P3 p3)
        {
            return ProceedInternal(new CFuncProxy<P1, P2, P3, TResult>(func, p1, p2, p3));
        }

        public TResult Proceed<P1, P2, P3, P4, TResult>(Function<P1, P2, P3, P4, TResult> func, P1 p1, P2 p2, P3 p3, P4 p4)
        {
            return ProceedInternal(new CFuncProxy<P1, P2, P3, P4, TResult>(func, p1, p2, p3, p4));
        }

        public TResult Proceed<P1, P2, P3, P4, P5, TResult>(Function<P1, P2, P3, P4, P5, TResult> func, P1 p1, P2 p2, P3 p3, P4 p4, P5 p5)
        {
            return ProceedInternal(new CFuncProxy<P1, P2, P3, P4, P5, TResult>(func, p1, p2, p3, p4, p5));
        }

        /// <summary>
        /// Six arguments is the largest count supported. A call with more needs a new proxy class
        /// and a matching overload.
        /// </summary>
        public TResult Proceed<P1, P2, P3, P4, P5, P6, TResult>(Function<P1, P2, P3, P4, P5, P6, TResult> func, P1 p1, P2 p2, P3 p3, P4 p4, P5 p5, P6 p6)
        {
            return ProceedInternal(new CFuncProxy<P1, P2, P3, P4, P5, P6, TResult>(func, p1, p2, p3, p4, p5, p6));
        }

    }
}
