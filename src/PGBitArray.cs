/*
 * A bit array over a long[], where bit i lives in LongValues[i / 64] at position i % 64. Count is
 * the logical size. With the size constructor it can be smaller than the 64 bits per long that are
 * allocated, and Inverse and SetAllTrue flip those spare bits as well.
 */
using UnityEngine;

public class PGBitArray {

    public long[] LongValues;
    protected long zero = 0;
    public const int LongSize = 64;
    public const int DefaultArraySize = 2;
    protected int count = 64;
	protected long one = 1;


	public PGBitArray(params long[] values) {
        // When the caller passes an existing array it is used as given, so writes through this
        // object show up in the caller's array.
        this.LongValues = values;
        this.count = PGBitArray.LongSize * values.Length;
	}
	public PGBitArray() {
        this.LongValues = new long[PGBitArray.DefaultArraySize];
        this.count = PGBitArray.LongSize * PGBitArray.DefaultArraySize;
	}
	public PGBitArray(int size) {
        // Size 100 needs ceil(100 / 64) = 2 longs with Count 100. Size 0 allocates no longs.
        var arraySize = Mathf.CeilToInt(size/(float)PGBitArray.LongSize);
        this.LongValues = new long[arraySize];
        this.count = size;
	}

	public bool this[int index] {
		get {
			if(index >= this.count) {
				throw new System.IndexOutOfRangeException("Array index is out of range. Input index " + index + ".");
			}
			
			// Index 70 reads element 70 / 64 = 1 at bit 70 % 64 = 6.
			return ((this.LongValues[index / PGBitArray.LongSize] >> index % PGBitArray.LongSize) & one) == 1;  
		}
		set {
			if(index >= this.count) {
				throw new System.IndexOutOfRangeException("Array index is out of range. Input index " + index + ".");
			}
			
			var longValueIndex = index / PGBitArray.LongSize;
			var bitIndex = index % PGBitArray.LongSize;
			if(value == true) {
                this.LongValues[longValueIndex] |= one << bitIndex;            
            }
            else {
                this.LongValues[longValueIndex] &= ~(one << bitIndex);         
            }
		}
	}

	public void Inverse() {
		for(int i = 0; i < this.LongValues.Length; i++) {
			this.LongValues[i] = ~this.LongValues[i];
		}
	}

	public void SetAllTrue() {
        for(int i = 0; i < this.LongValues.Length; i++) {
			this.LongValues[i] = ~this.zero;
		}
    }

	public int Count { get { return this.count; } }
}
