/// <summary>
/// Attribute holding a namespace name and a count, both set by the constructor.
/// </summary>
public class NamespaceCountAttribute : System.Attribute
{
	public string Namespace;
	
	public int count;
	
	public NamespaceCountAttribute(int count, string ns)
	{
		this.count = count;
		this.Namespace = ns;
	}
}
