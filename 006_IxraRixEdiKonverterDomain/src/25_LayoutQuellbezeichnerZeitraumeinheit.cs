using System.Runtime.CompilerServices;

namespace IxraRix.EdiKonverter.Domain;
