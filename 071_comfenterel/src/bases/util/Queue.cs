/*
 * A FIFO queue of objects stored in a circular, doubly linked chain of fixed-size buckets. put
 * appends at the tail, jump pushes onto the front, and get_Renamed removes from the front. Each
 * bucket is an array of BLOCKSIZE item slots plus two link slots: slot BLOCKSIZE points backward
 * (from head it wraps to the tail) and slot BLOCKSIZE+1 points forward toward the tail. index1 is
 * the next item to read in the head bucket, index2 is the next free slot in the tail bucket, and
 * count holds the number of queued items.
 */
using System;
namespace com.fenterel.bases.util
{
	public class Queue
	{
		virtual public bool Empty
		{
			get
			{
				return count == 0;
			}
			
		}
		//DECLARATION SECTION:
		private const int BLOCKSIZE = 100;
		/// <summary>
		/// Head bucket of the chain; it is null until the first put or jump, and again after clear.
		/// </summary>
		internal System.Object[] head = null;
        internal int count = 0;
        internal int index1 = 0;
        internal int index2 = 0;

        //CONSTRUCTORS:
		public Queue()
		{
		}

        //METHODS:
        public virtual void put(Object o)
		{
            Object[] newbucket, nextbucket;
            
            if (head == null)
            {      //this instance has no data yet
                head = new Object[BLOCKSIZE + 2];
                head[BLOCKSIZE] = head;    // next=head
                head[BLOCKSIZE + 1] = head;     // previous=head
                index1 = 0;
                index2 = 0;
            }
            else if (!(index2 < BLOCKSIZE))
            {      //last bucket is filled

                // nextbucket is the current tail. The new bucket is linked after it and before
                // head, and head's back slot is moved to point at it, so the tail stays one hop
                // back from head.
                nextbucket = (Object[])head[BLOCKSIZE];
                newbucket = new Object[BLOCKSIZE + 2];
				
                //append a newbucket
                head[BLOCKSIZE] = newbucket;
                nextbucket[BLOCKSIZE + 1] = newbucket;
                newbucket[BLOCKSIZE] = nextbucket;
                newbucket[BLOCKSIZE + 1] = head;
				
                index2 = 0;
            }
            Object[] next = (Object[])head[BLOCKSIZE];
            next[index2++] = o;
            count++;
        }

        public virtual void  jump(Object o)
        {
            Object[] newbucket;
            if (head == null)
            {     //this instance has no data yet
                head = new Object[BLOCKSIZE + 2];
                head[BLOCKSIZE] = head;    // next=head
                head[BLOCKSIZE + 1] = head;     // previous=head
                index1 = 0;
                // The item goes into slot 0 of the new bucket, so index2 starts at 1 for later
                // puts into the same bucket.
                index2 = 1;
            }
            else if (index1 == 0)
            {      //the head bucket is filled

                Object[] current = (Object[])head[BLOCKSIZE];
                newbucket = new Object[BLOCKSIZE + 2];
				
                //prepend a newbucket
                Object[] theHead = head;
                head = newbucket;
                theHead[BLOCKSIZE] = head;
                current[BLOCKSIZE + 1] = head;
                head[BLOCKSIZE] = current;
                head[BLOCKSIZE + 1] = theHead;
                // The new bucket becomes head and is filled from its end downward, so the pushed
                // item sits just before the old head's first item.
                index1 = BLOCKSIZE - 1;   //the index of last element in the bucket
            }
            else
            {
                index1--;
            }
            head[index1] = o;
            count++;
        }

        public virtual Object get_Renamed()
        {
            if (head == null || count <= 0)
                throw new System.ArgumentOutOfRangeException(); //not found
            Object c = head[index1++];
            count--;
            // When the head bucket is used up it is unlinked: its forward neighbour becomes head
            // and inherits the link to the tail. With a single bucket the forward link points to
            // itself, so reading restarts at slot 0 of the same array.
            if (!(index1 < BLOCKSIZE))
            {
                Object[] headOld = head;
                head = (Object[])head[BLOCKSIZE + 1];
                head[BLOCKSIZE] = headOld[BLOCKSIZE];
                Object[] headnext = (Object[])headOld[BLOCKSIZE];
                headnext[BLOCKSIZE + 1] = head;
                index1 = 0;
                // If the queue is empty at a bucket boundary, the write position is reset too, so
                // the next put starts at slot 0.
                if (count == 0)
                    index2 = 0;
            }
            return c;
        }

        public virtual Object peek()
        {
            if (head == null || count <= 0)
                throw new System.ArgumentOutOfRangeException(); //not found
            return head[index1];
        }

        public virtual Object peek(int index)
        {
            if (index < 0 || index >= count)
                throw new System.IndexOutOfRangeException(); //not found
            // index becomes an absolute position counted from slot 0 of the head bucket, and b is
            // the bucket holding it. Buckets in the first half are reached by walking forward from
            // head, the rest by walking backward from the tail. Example from Main: with 104 items
            // and index1 at 0, peek(100) gives b = 1 and medium = (1 >> 1) + 1 = 1. The walk
            // therefore starts at the tail, whose bucket number (0+103)/100 is already 1, and
            // returns slot 0.
            index += index1;
            int b = index / BLOCKSIZE;
            int medium = count / BLOCKSIZE >> 1;
            medium++;
            Object[] bucket = null;
            if (b < medium)
            {
                bucket = head;
                for (int i = 0; i < b; i++)
                    bucket = (Object[])bucket[BLOCKSIZE + 1];
            }
            else
            {
                bucket = (Object[])head[BLOCKSIZE];
                for (int i = (index1 + count - 1) / BLOCKSIZE; i > b; i--)
                    bucket = (Object[])bucket[BLOCKSIZE];
            }
            return bucket[index % BLOCKSIZE];
        }

        public virtual void clear()
        {
            head = null;
            count = 0;
        }
        public virtual int size()
        {
            return count;
        }

        //test code
		[STAThread]
		public static void  Main(System.String[] args)
		{
			// Ticks divided by 10000 are milliseconds. The constant offset cancels when two
			// readings are subtracted, so the printed values are elapsed times.
			long cur = (System.DateTime.Now.Ticks - 621355968000000000) / (long) 10000;
			Object[] als = new Object[1000000];
			long allocT = (System.DateTime.Now.Ticks - 621355968000000000) / (long) 10000;
			System.Console.Out.WriteLine(allocT - cur);
			Queue q = new Queue();

            int i = 0;
            while (i < 104)
            {
                q.put(" ** " + (i++));
            }
            System.Console.Out.WriteLine(" 100 ===== " + q.peek(100));
            i = 0;
            while (i < 50)
            {
                System.Console.Out.WriteLine(q.get_Renamed());
                i++;
            }
            q.put(" dddddd ");
            q.jump("jump");
            while (!q.Empty)
            {
                System.Console.Out.WriteLine(q.get_Renamed());
            }
            System.Console.Out.WriteLine((System.DateTime.Now.Ticks - 621355968000000000) / (long) 10000 - allocT);
        }
	}
}
