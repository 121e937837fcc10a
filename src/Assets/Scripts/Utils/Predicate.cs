namespace CALNEVEL.Utils
{
	public delegate bool Predicate<T>(T obj);
}
