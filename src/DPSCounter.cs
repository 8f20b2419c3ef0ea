/// <summary>
/// Ring buffer of the last sampleSize values. Sum is their total, recomputed in full on every Add,
/// and unfilled slots count as 0.
/// </summary>
public class DPSCounter
{

    protected double[] dataArray;
    protected int size;
    protected int count;

    public DPSCounter(int sampleSize)
    {
        size = sampleSize;
        dataArray = new double[sampleSize];
        count = 0;
    }

    public double Sum { get; private set; }

    public void Add(double newData)
    {
        // Wraps the write slot, so with size 4 the fifth Add overwrites slot 0. sampleSize must be
        // above zero.
        count = count % size; // x = x % N, N for array size
        dataArray[count] = newData;

        count++; // x = x + 1
        Precise();
    }

    public void Precise()
    {
        Sum = 0;

        for (int i = 0; i < size; i++)
        {
            Sum += dataArray[i];
        }
    }
}
