/// <summary>
/// Keeps a table of (color, target) int pairs and writes colors into color arrays. Indices past
/// m_prT's size continue into m_prQ, and a negative target uses the pair's own position.
/// </summary>
class Model
{
	public Primitive m_prT;
	public Primitive m_prQ;
	public Group     m_gr;
	public int []    m_clr;

	public void setColor(int[] ia)
	{
		m_clr=ia;
	}
	public void useColor(int n, int c)
	{
		if(m_prT != null) {
			int ts=m_prT.size();
			if(n<ts) {
				m_prT.getColorArray()[n]=c;
				return;
			}
			n-=ts;
		}
		m_prQ.getColorArray()[n]=c;
	}
	public void useColor(int d) {
		for(int i=0;i<m_clr.Length;i+=2) {
			int c=m_clr[i];
			int n=m_clr[i+1];
			if(n<0) {
				useColor(i/2,c);
			} else {
				useColor(n,c);
			}
		}
	}
}
