/// <summary>
/// An entry of a weighted draw: Calculation.GetRandomIdInSet picks an Id with chance
/// Probability / sum of Probability.
/// </summary>
public interface ProbabilitySet
{
    int Id { get; }
    float Probability { get; }
}
