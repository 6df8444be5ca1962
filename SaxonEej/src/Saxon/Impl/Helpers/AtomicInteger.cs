/*
 * Holds an int counter that threads can increment atomically and read lock-free, seeing each
 * other's updates.
 */
using System.Threading;
namespace Saxon.Impl.Helpers {
    public class AtomicInteger {
        private int value;
        public AtomicInteger() {
            this.value = 0;
        }
        public AtomicInteger(int value) {
            this.value = value;
        }
        public int incrementAndGet() {
            // Returns the incremented value; at int.MaxValue it wraps to int.MinValue.
            return Interlocked.Increment(ref value);
        }
        public int get() {
            return Volatile.Read(ref value);
        }
    }
}
