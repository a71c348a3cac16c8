/*
 * Checks 15 random non-negative longs against the Fibonacci series twice: first as tasks run in
 * parallel through ThreadLib, then one after another on the calling thread. Each run prints its
 * elapsed time and its results. Fibonacci.Calculate walks the series term by term, sleeping
 * between steps, and returns the nearest term and its position.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

using System.Diagnostics;
using ThreadLib;

namespace Example
{
    public class ConcurrentProcessingExample
    {
        #region Parallel Example: Fibonacci Calculation

        public static void RunParallelExample_FibonacciCalculation()
        {

            //generate a bunch of numbers to check against the fibonacci series
            Random r = new Random();
            // The same argument list feeds both runs, so their printed results can be compared
            // line by line.
            List<Argument<long>> args = new List<Argument<long>>();
            for (int i = 0; i < 15; i++)
                args.Add(new Argument<long>((long)(r.NextDouble() * Int64.MaxValue)));

            //make a task list. This base class is abstract and generic methods cannot be acccessed from a base class, so 
            // we must use the type based class WaitableTaskList<Fibonacci> 
            WaitableTaskList<Fibonacci> t = TaskFactory<Fibonacci>.Create<Int64>(Fibonacci.Calculate, args.ToArray());
            t.BeginAll();
            // Results are printed only when WaitComplete returns true.
            if (t.WaitComplete(Timeout.Infinite))
            {
                //Done with calculations.  Loop through the results
                Console.WriteLine("Calculations Complete. Elapsed Time: " + t.Elapsed.TotalMilliseconds + "ms");

                foreach (Fibonacci z in t.Results)
                {
                    if (z.IsFibonacciNumber)
                    {
                        Console.WriteLine("{0} is a fibonacci number. It is sequence: {1}", z.TargetNumber, z.Sequence);
                    }
                    else
                    {
                        Console.WriteLine("{0} is NOT a fibonacci number. Closest is: {1}, (sequence {2})", z.TargetNumber, z.ClosestMatch, z.Sequence);
                    }

                }
            }

            //for kicks and grins run the same calculations in series
            Console.WriteLine("Running the same calculation in series");

            Stopwatch sw = Stopwatch.StartNew();
            List<Fibonacci> results = new List<Fibonacci>();
            // Argument1 holds the value the Argument was constructed with.
            foreach (Argument<long> a in args)
                results.Add(Fibonacci.Calculate(a.Argument1));
            sw.Stop();
            Console.WriteLine("Serial Calculations Complete. Elapsed Time: " + sw.Elapsed.TotalMilliseconds + "ms");

            foreach (Fibonacci z in results)
            {
                if (z.IsFibonacciNumber)
                {
                    Console.WriteLine("{0} is a fibonacci number. It is sequence: {1}", z.TargetNumber, z.Sequence);
                }
                else
                {
                    Console.WriteLine("{0} is NOT a fibonacci number. Closest is: {1}, (sequence {2})", z.TargetNumber, z.ClosestMatch, z.Sequence);
                }

            }
            Console.WriteLine();
        }

        public class Fibonacci
        {
            public Int64 TargetNumber { get; set; }
            public Int64 ClosestMatch { get; set; }
            public Int64 Sequence { get; set; }
            /// <summary>
            /// True only when the nearest term found equals the target.
            /// </summary>
            public bool IsFibonacciNumber { get { return TargetNumber == ClosestMatch; } }


            /// <summary>
            /// a is the current term at position sequence, p the term before it and c the next one.
            /// Example for 10: the terms run 1, 1, 2, 3, 5, 8, then c = 13 ≥ 10; 13 - 10 = 3 is not
            /// less than 10 - 8 = 2, so the result is 8 at sequence 6. Ties go to the lower term,
            /// and a target of 0 or 1 gives 1 at sequence 1.
            /// </summary>
            public static Fibonacci Calculate(Int64 targetNumber)
            {
                Int64 a = 1, sequence = 1, p = 0;

                while (true)
                {
                    Int64 c = a + p;
                    // c < a: the next term is past Int64.MaxValue, so a is the closest
                    if (c >= targetNumber || c < a)
                    {
                        Fibonacci results = new Fibonacci() { TargetNumber = targetNumber };
                        if ((c - targetNumber) < (targetNumber - a))
                        {
                            results.ClosestMatch = c;
                            results.Sequence = sequence + 1;
                        }
                        else
                        {
                            results.ClosestMatch = a;
                            results.Sequence = sequence;
                        }
                        return results;
                    }
                    sequence++; p = a; a = c;

                    // Each step sleeps 20 ms. A target near Int64.MaxValue is about 90 steps in,
                    // so such a call spends close to 2 s sleeping, which makes the parallel and
                    // serial timings differ visibly.
                    System.Threading.Thread.Sleep(20);
                }
            }
        }




        #endregion
    }
}
