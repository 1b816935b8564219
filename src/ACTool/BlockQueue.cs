/*
 * Wraps a first-in, first-out queue of Block items, adding an emptiness check and a text dump of
 * its contents.
 */
using System.Collections.Generic;
using System.Linq;

namespace ACTool
{
    public class BlockQueue
    {
        private readonly Queue<Block> _blocks;

        public BlockQueue()
        {
            _blocks = new Queue<Block>();
        }

        /// <summary>
        /// Copies the given sequence into a new queue, keeping its enumeration order.
        /// </summary>
        public BlockQueue(IEnumerable<Block> blocks)
        {
            _blocks = new Queue<Block>(blocks);
        }

        public void Enqueue(Block block)
        {
            _blocks.Enqueue(block);
        }
        
        /// <summary>
        /// Returns the internal queue itself, so a caller that changes it also changes this
        /// BlockQueue.
        /// </summary>
        public Queue<Block> GetBlocks() {
            return _blocks;
        }

        /// <summary>
        /// Like Queue&lt;T&gt;, Dequeue and Peek throw InvalidOperationException when the queue is
        /// empty.
        /// </summary>
        public Block Dequeue()
        {
            return _blocks.Dequeue();
        }

        public Block Peek()
        {
            return _blocks.Peek();
        }

        public bool IsEmpty()
        {
            return _blocks.Count == 0;
        }

        public void Clear()
        {
            _blocks.Clear();
        }
        
        public override string ToString()
        {
            // Joins each block's ToString text followed by a newline. An empty queue yields "".
            return _blocks.Aggregate("", (current, block) => current + (block + "\n"));
        }
    }
}
