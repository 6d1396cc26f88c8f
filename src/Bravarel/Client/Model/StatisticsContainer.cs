namespace Bravarel.Client.Model
{
    /// <summary>
    /// An entity read from the API together with the statistics of the call that returned it.
    /// </summary>
    public class StatisticsContainer<T>
    {
        public StatisticsContainer(Statistics statistics, T entity)
        {
            Statistics = statistics;
            Entity = entity;
        }

        public Statistics Statistics { get; set; }

        public T Entity { get; set; }
    }
}
