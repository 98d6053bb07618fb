/// <summary>
/// Orders elements by ascending depth, placing null elements after all non-null ones.
/// </summary>
internal class ElementSorter : System.Collections.Generic.IComparer<Element2D> 
{
	public int Compare(Element2D ae, Element2D be)
	{
		if(ae == null && be == null) return 0;
		if(ae == null) return 1;
		if(be == null) return -1;
		
		return ae.depth.CompareTo (be.depth);
	}
}
