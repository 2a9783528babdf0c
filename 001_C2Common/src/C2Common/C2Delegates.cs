using System;

namespace C2Common
{
    /// <summary>
    /// A simple procedure, no params
    /// </summary>
    /// <remarks>
    /// Used in such classes as CDynFilterPipe and CFilePipe
    /// </remarks>
    public delegate void Action();

    /// <summary>
    /// A simple procedure, with two arguments
    /// </summary>
    public delegate void Action<TArg1, TArg2>( TArg1 arg1, TArg2 arg2 ); // when (TArg2 == Exception)

    /// <summary>
    /// Generic delegates that return a value and take zero to six arguments; the result type
    /// always comes last.
    /// </summary>
    public delegate TResult Function<TResult>(  );

    public delegate TResult Function<TArg1, TResult>( TArg1 arg1 );

    /// <summary>
    /// In every Function overload the arguments come first and TResult last, so type parameter
    /// order matters.
    /// </summary>
    public delegate TResult Function<TArg1, TArg2, TResult>( TArg1 arg1, TArg2 arg2 );

    public delegate TResult Function<TArg1, TArg2, TArg3, TResult>(TArg1 arg1, TArg2 arg2, TArg3 arg3);

    public delegate TResult Function<TArg1, TArg2, TArg3, TArg4, TResult>(TArg1 arg1, TArg2 arg2, TArg3 arg3, TArg4 arg4);

    public delegate TResult Function<TArg1, TArg2, TArg3, TArg4, TArg5, TResult>(TArg1 arg1, TArg2 arg2, TArg3 arg3, TArg4 arg4, TArg5 arg5);

    public delegate TResult Function<TArg1, TArg2, TArg3, TArg4, TArg5, TArg6, TResult>(TArg1 arg1, TArg2 arg2, TArg3 arg3, TArg4 arg4, TArg5 arg5, TArg6 arg6);

}
