/*
 * A fixed set of 64 flags stored in one long. Bit i of IntValue is flag i, read and written
 * through the indexer.
 */
using System;

public class LongBitArray {

	public long IntValue;
	protected long zero = 0;
	protected int count = 64;
	protected long one = 1;

	public LongBitArray() {
        this.IntValue = 0;
	}
	public LongBitArray(long intValue) {
        this.IntValue = intValue;
    }

	public void Inverse() {
        this.IntValue = ~this.IntValue;
    }

	public bool this[int index] {
		get {
			if(index >= this.count) {
				throw new IndexOutOfRangeException("Array index is out of range. Input index " + index + ".");
			}
			
			// The sign bit (index 63) reads correctly: an arithmetic shift gives -1 or 0, and
			// masking with one leaves 1 or 0.
			return ((this.IntValue >> index) & this.one) == 1;
        }
		set {
            if(index >= this.count) {
				throw new IndexOutOfRangeException("Array index is out of range. Input index " + index + ".");
			}
			
			if(value == true) {
                this.IntValue |= this.one << index;
            }
            else {
                this.IntValue &= ~(this.one << index);
            }
        }
	}

	public void SetAllTrue() {
        // ~0 sets all 64 bits, so IntValue becomes -1.
        this.IntValue = ~this.zero;
    }

	public int Count { get { return this.count; } }
}
