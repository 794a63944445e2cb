/*
 * Gives ArcGIS an IEnumLayer over layers collected with Add and stored in an ArcObjects set.
 * Adding rewinds the cursor, and Next returns layers until the set is exhausted, then throws a
 * COMException with code S_FALSE.
 */
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Carto;

namespace EGISGatewayAddIn
{
    class MyEnumLayer: IEnumLayer
    {
        
	    const int S_FALSE = 1;
	    ISet m_Set = new SetClass();

	    public void Add(ILayer Layer)
	    {
	        m_Set.Add(Layer);
		    m_Set.Reset();
	    }
	    public void Reset()
	    {
	        m_Set.Reset();
	    }
	    public ILayer Next()
	    {
	        ILayer L;
		    L = (ILayer )m_Set.Next();
		    if( L!= null)
		        return L;
		    else
			    throw new System.Runtime.InteropServices.COMException("Next Layer Not found.",S_FALSE);
	    }
    }

}
