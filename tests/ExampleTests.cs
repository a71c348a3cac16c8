/*
 * Runs the example's entry point with Console redirected to a StringWriter, then checks the shape
 * of what it prints: a summary and fifteen results from the parallel run, then a separator, a
 * serial summary and the same fifteen results. Fibonacci.Calculate is checked on targets with
 * known answers. Each call runs on a pool task with a timeout, so a hang fails the test instead of
 * stalling the run.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Xunit;
using Fibonacci = Example.ConcurrentProcessingExample.Fibonacci;

namespace Tests
{
    public class ExampleTests
    {
        /// <summary>
        /// Two minutes in milliseconds, shared by the whole example run and each Calculate call.
        /// </summary>
        private const int Timeout = 120000;

        [Fact]
        public void Main_PrintsFifteenResultsInParallel_ThenTheSameInSeries()
        {
            // Kept so the finally block can restore the real console even when the run fails or
            // times out.
            TextWriter console = Console.Out;
            var output = new StringWriter();
            // Finds Main through the assembly's entry point, so the test never has to name the
            // Program class.
            MethodInfo main = typeof(Example.ConcurrentProcessingExample).Assembly.EntryPoint;
            Console.SetOut(output);
            try
            {
                // Main gets an empty string array as its args parameter; Wait returns false after
                // Timeout rather than blocking forever.
                Assert.True(Task.Run(() => main.Invoke(null, new object[] { new string[0] })).Wait(Timeout), "the example did not end in time");
            }
            finally
            {
                Console.SetOut(console);
            }

            // RemoveEmptyEntries drops blank lines, so only printed text is counted.
            string[] lines = output.ToString().Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
            // 33 lines = 1 summary + 15 results + 1 separator + 1 serial summary + 15 results; the
            // results therefore sit at indexes 1..15 and 18..32.
            Assert.Equal(33, lines.Length);
            Assert.StartsWith("Calculations Complete. Elapsed Time: ", lines[0]);
            Assert.Equal("Running the same calculation in series", lines[16]);
            Assert.StartsWith("Serial Calculations Complete. Elapsed Time: ", lines[17]);
            // The parallel results must be printed in the same order as the serial ones, line for
            // line.
            Assert.Equal(lines.Skip(1).Take(15), lines.Skip(18));
            Assert.All(lines.Skip(1).Take(15), line => Assert.Contains(" a fibonacci number", line));
        }

        [Fact]
        public void Calculate_WalksTheFibonacciSeries_ToTheClosestTerm()
        {
            // Counting F0 = 0: 0,1,1,2,3,5,8,13, so 8 is F6 and is an exact match.
            Fibonacci eight = Calculate(8);
            Assert.True(eight.IsFibonacciNumber);
            Assert.Equal(8, eight.ClosestMatch);
            Assert.Equal(6, eight.Sequence);

            // 10 lies 2 from 8 and 3 from 13, so the closer term, F6 = 8, wins and
            // IsFibonacciNumber is false.
            Fibonacci ten = Calculate(10);
            Assert.False(ten.IsFibonacciNumber);
            Assert.Equal(8, ten.ClosestMatch);
            Assert.Equal(6, ten.Sequence);

            // 12 lies 4 from 8 but 1 from 13, so the closest term is F7 = 13.
            Fibonacci twelve = Calculate(12);
            Assert.Equal(13, twelve.ClosestMatch);
            Assert.Equal(7, twelve.Sequence);

            // F92 is the largest Fibonacci number a long can hold; F93 would exceed
            // Int64.MaxValue, so the walk has to stop at term 92.
            Fibonacci largest = Calculate(Int64.MaxValue);
            Assert.Equal(7540113804746346429, largest.ClosestMatch);
            Assert.Equal(92, largest.Sequence);
        }

        /// <summary>
        /// Runs Calculate on a pool task so an endless walk fails after Timeout instead of hanging
        /// the test.
        /// </summary>
        private static Fibonacci Calculate(long target)
        {
            Task<Fibonacci> run = Task.Run(() => Fibonacci.Calculate(target));
            Assert.True(run.Wait(Timeout), "Calculate(" + target + ") did not end in time");
            return run.Result;
        }
    }
}
