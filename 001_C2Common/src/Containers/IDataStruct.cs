/*
 * Declares a predicate delegate over two items of one type and an internal enumeration of five
 * duplicate policies.
 */
namespace Containers
{
	public delegate bool BinaryPredicate<T>(T item1,T item2);

	internal enum DuplicatePolicy
	{
		InsertFirst,
		InsertLast,
		ReplaceFirst,
		ReplaceLast,
		DoNothing
	}
}
