namespace IxraRix.EdiKonverter.Datenbank;
