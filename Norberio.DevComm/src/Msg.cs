/*
 * Base class for byte-level messages. Subclasses fill the protected buffer. ToString prints the
 * first Size bytes as space-separated hex, using the Size override of the subclass.
 */
namespace Norberio.DevComm
{	
	public abstract class Msg
	{
    protected byte[] _data;
		public Msg() {}
		
		/// <summary>
		/// Copies the first size bytes, so data must hold at least that many.
		/// </summary>
		public Msg(byte[] data, int size)
		{
			_data = new byte[size];
			
			for(int i = 0; i < size; i++)
				_data[i] = data[i];
		}
		
		public string ToString()
		{
			string s = "";
      
      if(_data != null) 
        for(int i = 0; i < Size; i++)
				  s += string.Format("{0:X2} ", _data[i]);
				
			return s;
		}
		
    public byte[] Data
    {
      get { return _data; }
    }
    
    public virtual byte Size
    {
      get { return (byte)_data.Length; }
    }
  }
}
