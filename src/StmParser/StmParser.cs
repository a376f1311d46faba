/*
 * Empty StmParser class marked with its own, likewise empty, attribute type.
 */
namespace StmParser
{
	[StmParserAttribute]
	public class StmParser
	{
	}
	
	public class StmParserAttribute : System.Attribute
	{
	}
}
