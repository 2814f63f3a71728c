using System.Text.Json;

namespace IxraRix.EdiKonverter.Domain;
