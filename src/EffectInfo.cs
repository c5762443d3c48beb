/// <summary>
/// What an effect shows: its id, the number it works with (Value), what its last Do gave (Result),
/// the parameters it was given (Params) and those fixed when it was made (InnerParams).
/// </summary>
public class EffectInfo
{
    public EFFECTIDS ID { get; protected set; }
    public XNumber Value { get; protected set; }
    public XNumber Result { get; protected set; }
    public object[] Params { get; protected set; }
    public object[] InnerParams { get; protected set; }
}
