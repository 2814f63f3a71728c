using System.Runtime.CompilerServices;
using System.Text.Json;
using IxraRix.EdiKonverter.Domain;

namespace IxraRix.EdiKonverter.Domain;
