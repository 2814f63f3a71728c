namespace IxraRix.EdiKonverter.Domain;
