/*
 * Entry point: Main ignores its arguments and runs the parallel Fibonacci calculation example.
 */
namespace Example
{
    class Program
    {
        static void Main(string[] args)
        {
            ConcurrentProcessingExample.RunParallelExample_FibonacciCalculation();
        }
    }
}
