/*
 * Interprets DSL text into a KonverterDefinition with a DslInterpreter, then converts input
 * content through a MappingEngine built from that definition.
 */
using IxraRix.EdiKonverter.Domain;
using IxraRix.EdiKonverter.Dsl;

namespace IxraRix.EdiKonverter.Runtime;

public class EdiKonverterEngine
{
    private readonly DslInterpreter _interpreter;

    public EdiKonverterEngine(DslInterpreter? interpreter = null)
    {
        _interpreter = interpreter ?? new DslInterpreter();
    }

    public KonverterDefinition Load(string dslContent)
    {
        return _interpreter.Interpret(dslContent);
    }

    public string Convert(string content, string dslContent)
    {
        // The DSL is interpreted again on every call; no definition is kept between calls.
        var definition = Load(dslContent);
        var mapper = new MappingEngine(definition);
        return mapper.Convert(content);
    }
}
