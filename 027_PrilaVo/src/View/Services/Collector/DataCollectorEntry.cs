/*
 * Pairs a model with its import settings in a holder whose two values are fixed once built;
 * instances come only from Create, because the constructor is private.
 */
using SafePLC.LORRITOR.Import;

namespace PrilaVo.View.Services.Collector;

public class DataCollectorEntry<TModel, TSettings> : IDataCollectorEntry<TModel, TSettings>
{
    private DataCollectorEntry(TModel model, TSettings settings)
    {
        Model = model;
        Settings = settings;
    }

    public static DataCollectorEntry<TModel, TSettings> Create(TModel model, TSettings settings)
    {
        return new DataCollectorEntry<TModel, TSettings>(model, settings);
    }

    public TModel Model { get; }
    public TSettings Settings { get; }
}
