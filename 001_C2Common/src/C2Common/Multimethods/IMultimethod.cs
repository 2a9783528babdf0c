/*
 * Declares two interfaces that pair a type name with a Proceed call on an argument; only the Ex
 * variant's Proceed returns a Boolean.
 */
using System;

namespace C2Common.Multimethods
{
    public interface IMethodPtr<TArgBase>
    {
        String TypeName { get; }

        void Proceed(TArgBase arg);
    }

    public interface IMethodPtrEx<TArgBase>
    {
        String TypeName { get; }

        Boolean Proceed(TArgBase arg);
    }


}
