/*
 * Contract that exposes a sequence of StmBlockRef values through GetRefs.
 */
namespace StmParser
{
	public interface IFileRefStm
	{
		System.Collections.Generic.IEnumerable<StmBlockRef> GetRefs();
	}
}
