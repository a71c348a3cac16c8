/*
 * Bundles one to four typed values for a task call; each arity inherits the previous one and adds
 * one property, so the list overloads in TaskFactory can read Argument1 through ArgumentN from
 * each bundle.
 */
namespace ThreadLib
{
	public class Argument<TArg1>
	{
		/// <summary>
		/// Leaves Argument1 at its type's default until the property is set.
		/// </summary>
		public Argument() { }

		public Argument(TArg1 value)
		{
			Argument1 = value;
		}

		public TArg1 Argument1 { get; set; }
	}

	public class Argument<TArg1, TArg2> : Argument<TArg1>
	{
		public Argument() { }

		public Argument(TArg1 value1, TArg2 value2)
			: base(value1)
		{
			Argument2 = value2;
		}

		public TArg2 Argument2 { get; set; }
	}

	public class Argument<TArg1, TArg2, TArg3> : Argument<TArg1, TArg2>
	{
		public Argument() { }

		public Argument(TArg1 value1, TArg2 value2, TArg3 value3) : base(value1, value2)
		{
			Argument3 = value3;
		}

		public TArg3 Argument3 { get; set; }
	}

	public class Argument<TArg1, TArg2, TArg3, TArg4> : Argument<TArg1, TArg2, TArg3>
	{
		public Argument() { }

		public Argument(TArg1 value1, TArg2 value2, TArg3 value3, TArg4 value4) : base(value1, value2, value3)
		{
			Argument4 = value4;
		}

		public TArg4 Argument4 { get; set; }
	}

}
