/*
 * Declares void delegates taking zero to three generic arguments; the parameterless Proc is the
 * yield callback passed to WaitComplete and ReturnComplete.
 */
namespace ThreadLib
{
    public delegate void Proc();
    public delegate void Proc<TArg1>(TArg1 argument1);
    public delegate void Proc<TArg1, TArg2>(TArg1 argument1, TArg2 argument2);
    public delegate void Proc<TArg1, TArg2, TArg3>(TArg1 argument1, TArg2 argument2, TArg3 argument3);
}
