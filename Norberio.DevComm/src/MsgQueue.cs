/*
 * First-in, first-out store for any object, kept in a non-generic Queue: Put appends, Get removes
 * the oldest, and Flush empties it.
 */
using System.Collections;
namespace Norberio.DevComm
{
  public class MsgQueue
  {
    private Queue _queue = new Queue();
		
    public MsgQueue()
    {
    }
		
		public void Put(object cmd) 
    {
      _queue.Enqueue(cmd);
    }

    public object Get() 
    {
      // Dequeue throws InvalidOperationException when the queue is empty, so check Count first.
      return _queue.Dequeue();
    }

    public void Flush() 
    {
      _queue.Clear();
    }

    public int Count 
    {
      get { return _queue.Count; }
    }
	}
}
