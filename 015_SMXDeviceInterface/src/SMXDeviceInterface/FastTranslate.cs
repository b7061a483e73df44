/*
 * Translates user-interface texts for the device interface into German, English or Japanese at run
 * time. When the class is first used, its static constructor reads DITranslate.xml from the
 * application's base directory, if the file exists. For each entry, the three Fill methods store
 * its texts in one dictionary per language, keyed by the entry's third child. Translate looks the
 * key up in the dictionary for the chosen language and returns the key itself when it finds
 * nothing usable. For German only, a key missing from the file's table falls back to the built-in
 * Deutsch table, which maps English texts to German ones.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Windows.Forms;

namespace SMXDeviceInterface
{
    /// <summary>
    /// All state is static, so every table is shared across the application domain and is filled
    /// once by the type initializer. When the XML file is absent, every file-based table stays
    /// empty. Translate then returns German texts from Deutsch and returns every other text
    /// unchanged.
    /// </summary>
    static class FastTranslate
    {
        /// <summary>
        /// Translate consults this table for language 1 only when the key is missing from
        /// ListDictDE. An XML entry for the same key always takes precedence, even one whose German
        /// text is "&lt;null&gt;". Keys match exactly, including case and the leading or trailing
        /// spaces of fragments such as " and " or " allowed". The initializer calls Add, so a
        /// repeated key throws while the type is being initialized. Values containing {0} to {4}
        /// keep the same placeholders as their keys, so one set of format arguments fits both
        /// texts.
        /// </summary>
        public static Dictionary<string, string> Deutsch = new Dictionary<string, string>
        { 
            { "Version", "Version" },
            {"Project","Projekt"},
            { "Control","Kontrolle"},
            {"XD Version","XD Version"},
            { "Reload Values", "Neu laden"},
            { "Reload All Values", "Alles neu laden"},
            { "Lock Values", "Werte sperren"},
            {"Unlock Values", "Werte entsperren"},
            { "Export","Exportieren"},
            {"Import","Importieren"},
            { "Exit","Beenden"},
            {"Send Config","Konfg. senden"},
            {"Send SerialNumber","Seriennummer senden"},
            {"Validation","Validierung"},
            {"Lock Config","Konfg. sperren"},
            { "Device Monitor","Verbindungsdialog"},
            {"Diagnosis","Diagnose"},
            { "Parameter Export","Parameter Export"},
            {"ActiveColumn", "Aktiv"},
            { "NameColumn","Name"},
            {"RengeFagColumn","Wertebereich"},
            {"ValColumn", "Wert"},
            { "MinColumn","Minimum"},
            {"MaxColumn","Maximum"},
            {"UnitColumn", "Einheit"},
            { "DescriptionColumn","Beschreibung"},
            {"Zallevia Parameter Editor For CMGA","Zallevia Parameter Editor Für CMGA"},
            { "SafePMT Parameter Editor","SafePMT Parameter Editor"},
            { "Save","Speichern"},
            {"Open","Öffnen"},
            {"File", "Datei"},
            {"Device","Gerät"},
            { "Edit","Bearbeiten"},
            {"Select All", "Alles auswählen"},
            { "Warning","Warnung"},
            {"Cycle Time: ", "Zykluszeit: "},
            { " and "," bis "},
            { " allowed"," erlaubt."},
            { " value out of limit\nInput between ","Wert ausserhalb des Wertebereichs.\nErlaubter Wertebereich von "},
            { " Min value out of limit\nInput less than "," Minimum ausserhalb des Wertebereichs. Eingabe bis "},
            { " Max value out of limit\nInput greater than "," Maximum ausserhalb des Wertebereichs. Eingabe bis "},
            { "Do you want to Reset all values to default?","Möchten sie alle Werte zurücksetzen?"},
            {"Do you want to Exit ?","Programm beenden?"},
            {"Do you want to save the changes?","Möchten sie die Änderungen speichern?"},
            {"Do you want to Send Configurations to device ?","Möchten sie die Konfiguration an das Gerät senden?"},
            { "No file loaded !","Es wurde keine Datei geladen!"},
            {"Device should be in Idle mode!","Das Gerät ist beschäftigt!"},
            {"Device should be in Run mode!","Das Gerät muss sich im Run Modus befinden!"},
            {"Device should not be in Upload mode!","Gerät ist beschäftigt!"},
            {"Device cannot be connected!","Es konnte keine Verbindung zum Gerät erstellt werden."},
            {"This firmware version does not support PMT functions!","Diese Firmware Version unterstützt keine PMT Funktionalität!"},
            {"Hardware is not compatible !","Hardware ist nicht kompatibel."},
            {"Correct Device information ?","Stimmen die Werte mit dem Report überein?"},
            {"Confirm","Bestätigen"},
            {"CRC not present!","CRC Tabelle wurde nicht gefunden."},
            {"Upload Done Successfully.","Konfiguration erfolgreich gesendet."},
            {"Upload Cannot be compeleted !","Fehler beim Senden der Konfiguration!"},
            { "Sending Successfull.","Senden war erfolgreich."},
            { "Config checked and locked Successfully.","Konfiguration wurde validiert und Gerät erfolgreich gesperrt."},
            {"Program checked and locked Successfully.","Programm wurde validiert und Gerät erfolgreich gesperrt."},
            {"Cannot Send PRF Data!","Fehler beim Senden der PRF Daten."},
            { "No PRF Table loaded !","Es wurde keine PRF Tabelle geladen!"},
            {"Cannot Send PDF Data!","Fehler beim Senden der PDF Daten."},
            {"No PDF Table loaded !","Es wurde keine PDF Tabelle geladen!"},
            {"Cannot Send SMF Data!","Fehler beim Senden der SMF Daten."},
            {"No SMF Matrix loaded !","Es wurde kein SMF Matrix geladen!"},
            {"Cannot do Check PMT !","Interner Fehler beim Prüfen des Exports!"},
            {"Cannot read Report Definition file!","Konnte Report Definition Datei nicht laden."},
            { "Cannot Execute Validation Report !","Konnte Validierungs Report nicht erstellen."},
            {"Cannot goto Stop mode !","Fehler beim Wechseln in den Stop Modus!"},
            {"Cannot goto Run mode!","Fehler beim Wechseln in den Run Modus!"},
            {"Cannot read back device Offset Table!","Fehler beim Laden der Offset Tabelle!"},
            {"Cannot read back device CRC !","Fehler beim Laden der CRC Daten!"},
            {"Cannot read back device PRF Data!","Fehler beim Laden der PRF Daten!"},
            { "Cannot read back device SMF Data!","Fehler beim Laden der SMF Daten!"},
            {"Cannot read back device configuration!","Konnte Gerätekonfiguration nicht vom Gerät lesen!"},
            {"Cannot export Package File!","Fehler beim Exportieren der Projektdatei."},
            {"By locking the device you confirm, that the configuration was validated\nusing the Validation Report and meets all requirements and guidelines.\n\nSerial number of the device to be locked:\t{0}\n\nTransfer Count:\t\t\t{1}\n\nCRC for the PLC Code LDV:\t\t{2}\nCRC for the parameter data PDV:\t{3}\nCRC for the Offset Table PEV:\t\t{4}\n\nBy clicking 'Yes' you confirm, that the displayed CRCs match with the corresponding ones in the Validation Report.\n\nSet the device to 'locked' now?\n",
                "Das Sperren bestätigt die Überprügung des Konfigurationsreports\n" +
                "anhand der geforderten Vorgaben und Richtlinien, durch den Anwender.\n\nSeriennummer des zu validierenden Gerätes:\t{0}\n\nÜbertragungszähler:\t\t\t\t{1}\n\nCRC über den AWL Code (CRC LDV):\t\t{2}\nCRC übder die Parameterdaten (CRC PDV):\t{3}\nCRC über die Offset Tabelle (CRC PEV):\t\t{4}\nMit einem Klick auf 'Ja' wird bestätigt, dass die angezeigten CRCs mit den CRCs im Konfigurationsreport übereinstimmen.\n\nKonfiguration in der Baugruppe jetzt auf 'gesperrt' setzen?\n"},
            {"Export as separate files", "Export als einzelne Dateien"} ,
            { "Export as project container", "Export als Container" },{ "Protect project container", "Container schützen" },
            { "Enable Protection", "Passwortschutz aktivieren" },{"Password:","Passwort:"} ,
            {"Password Confirm:","Passwort bestätigen:"} ,{ "Ok" ,"Ok"},{ "Cancel", "Abbrechen" },
            { "Passwords are not the same! Please retype passwords.", "Passwörter stimmen nicht überein! Bitte überprüfen sie ihre Eingabe." }, 
            {"This will unlock values for editing in PMT. Are you sure?","Durch diese Aktion werden die Parameter Werte entsperrt und das Editieren ermöglicht. Sind sie sicher?"},
            {"Wrong password!","Falsches Passwort"},{"Authenticating","Authentifizierung"},
            {"Warning! The lock values functionality will be activated only when using file container.", "Warnung: Das Sperren der Werte ist nur beim Export in einen Container wirksam."}
            ,{ "Device information cannot be retrived!", "Geräteinformationen können nicht gelesen werden!" }
            ,{ "Original Values", "Originalwerte laden" },
            { "Do you want to Reset all values to Original?", "Sind sie sicher, dass sie alle Werte auf die Originalwerte zurücksetzen wollen?" },
            { "Read Device Values", "Werte von Gerät lesen" },
            { "This action will change device state. are you sure ?", "Durch diese Aktion wird die Betriebsart des Gerätes geändert! Wollen sie fortfahren?" },
            { "mm", "mm" },{ "m", "m" },{ "degr", "Grad" },{ "rounds", "U" },
            { "mm/s", "mm/s" },{ "m/s", "m/s" },{ "degr/s", "Grad/s" },{ "rnd/sec", "U/s" },{ "rpm", "U/min" },
            { "(mm/s)/s", "(mm/s)/s" },{ "(m/s)/s", "(m/s)/s" },{ "(degr/s)/s", "(Grad/s)/s"},{ "(rnd/sec)/s", "(U/s)/s" },{"(rpm)/s","(U/min)/s"},
            {"ms","ms"},{ "steps/1000mm","Schritte/1000mm"},{"steps/rnd","Schritte/U"},{ "User Confirmation", "Benutzerbestätigung" },
            {"Save As","Speichern unter"},{"Undo (Selected)","Rückgängig (Auswahl)"},{"Undo (Global)","Rückgängig (Global)"},
            {"Change Value","Wert ändern"},{"Reset to original (Selected)","Auf Originaldaten zurücksetzen (Auswahl)"},{"Reset to original (Global)","Auf Originaldaten zurücksetzen (Global)"},
            {"Activate Selected","Aktivieren (Auswahl)"},{"Activate All","Aktivieren (Alle)"},{"Activate Global","Aktivieren (Global)"},{"Deactivate Selected","Deaktivieren (Auswahl)"},{"Deactivate All","Deaktivieren (Alle)"},{"Deactivate Global","Deaktivieren (Global)"},
            {"View","Ansicht"},{"Languages","Sprache"},{"Deutsch","Deutsch"},{"English", "English"},{ "Always On Top","Immer im Vordergrund" },
            {"Connection","Verbindung"},{"Connect", "Verbinden"},{"Disconnect","Trennen"},
            {"Run","Run"},{ "Stop","Stopp"},
            {"Send", "Senden"},{"Read", "Lesen"},{"Configuration", "Konfiguration"},
            {"PRF Table","PRF Tabelle"},{"Send PRF Table","PRF Tabelle Senden"},
            { "PDF Table","PDF Tabelle"},{"Send PDF Table","PDF Tabelle Senden"},
            { "SMF Matrix","SMF Matrix"},{"Send SMF Matrix","SMF Matrix Senden"},
            {"Recover from device","Aus Gerät zurücklesen"},
            {"Generate Export","Export generieren"},{ "Validate and Save","Validieren und Speichern"},
            {"Generate Report","Report erstellen"},{"Generate PMT Report","PMT Report erstellen"},
            {"Lock Configuration","Konfiguration sperren"},{"Parameters","Parameter"},{"Parameters:","Parameter:"},
            {"Scope","Scope"},{"Disconnected","Keine Verbindung"},{"Connecting","Verbinden..."},{"Disconnecting","Trennen..."},{ "Connected", "Verbunden" },
            {"Configure", "Einstellungen vornehmen"},{"Error", "Error"},{"Idle","Idle"},{"Locked","gesperrt"},{"Download","Download"},{"Upload","Upload"},
            { "WriteToFlash", "Auf Flash schreiben" },{"CheckValid","Validierung prüfen"},{"ReportConfig","Konfiguration laden"},{"DownloadBinary","Binärdaten laden"},
            { "UploadPrf", "PRF Tabelle senden" },{"UploadSmf", "SMF Matrix senden" },{"BetriebsartChange","Betriebsartwechsel"},{"Abort","Abbrechen"},{ "Verify", "Verifizieren"},
            { "Settings", "Einstellungen" },{ "None","Keine(r)"},{ "Init", "Init"},{ "SelfCheck","Selbsttest"},{ "BusInit","Startup Bus"},{ "Failure", "Fatal Error" },{ "Alarm", "Alarm" },{ "Program","Programm"},
            { "All parameter values will be reset to the last saved version. Do you want to continue?","Die Werte aller Parameter werden auf die zuletzt gespeicherte Version zurückgesetzt. Wollen sie fortfahren?"},
            {"All parameter name and Min/Max values will be reset to the default values! Do you want to continue?","Die Name und Min/Max Werte aller Parameter werden auf die zuletzt gespeicherte Version zurückgesetzt. Wollen sie fortfahren?"},
            {"All parameters will be reset to the default values. Do you want to discard all changes and continue?","Alle Parameter werden auf die Default-Werte zurückgesetzt. Möchten sie alle Änderungen verwerfen und fortfahren?"},
            {"Values are locked for editing in SafePMT and can\nbe unlocked by entering correct password in\nUnlock menu or by clicking on this icon","Die Parameter sind gesperrt und müssen vor dem Ändern über das Schloss Symbol oder über das Menü entsperrt werden."},
            { "Values are locked for editing and\ncan be unlocked by entering correct password in\nUnlock menu or by clicking on this icon","Die Parameter sind gesperrt und müssen vor dem Ändern über das Schloss Symbol oder über das Menü entsperrt werden."},
            {"There is no CRC file included in this project! This project is not yet validated for export.","Das Projekt ist noch nicht validiert und enthält enthält CRC-Datei!"},
            {"CRCs are not generated! Please generate export first.","Es wurde noch keine CRC-Tabelle erstellt. Bitte erstellen sie zunächst einen Report."},
            { "Device CRCs are changed! Please generate export again.","Durch eine Änderung wurden die Validierung verworfen. Bitte erstellen sie zunächst einen Report."},
            {"The values cannot be used because the configuration on the device was created with a different PMT project.","Die Parameter können nicht aus dem Gerät übernommen werden, da die Projekte nicht zusammenpassen."},
            {"Are you sure that you want to discard all changes and take the values of all parameters from the device?","Alle Parameter Werte werden durch die Werte aus dem Gerät ersetzt. Wollen sie fortfahren?"},
            {"Please make sure that the configurations are valid and the CRCs are correct\nusing the Validation Report and meets all requirements and guidelines.\n\nSerial number:\t\t\t{0}\n\nTransfer Count:\t\t\t{1}\n\nCRC for the PLC Code LDV:\t\t{2}\nCRC for the parameter data PDV:\t{3}\nCRC for the Offset Table PEV:\t\t{4}\n\nBy clicking 'Yes' you confirm, that the displayed CRCs match with the corresponding ones in the Validation Report.\n\ncan save exported file now?\n",
                "Bitte validieren sie alle Parameter und alle CRCs mit Hilfe des erstellten Reports.\n\nSeriennummer:\t\t\t{0}\n\nÜbertragungszähler:\t\t\t{1}\n\nCRC PLC Code (LDV):\t\t{2}\nCRC Parameter Daten (PDV):\t\t{3}\nCRC Offset Tabelle (PEV):\t\t{4}"+
                "\n\nDurch einen Klick auf 'Ja' bestätigen sie, dass die CRCs und alle Parameter korrekt übernommen wurden und mit dem Report überein stimmen.\n\nKann die Validierung erfolgreich beendet werden?\n"},
            {"By locking the device you confirm, that the configuration was validated\nusing the Validation Report and meets all requirements and guidelines.Set the device to 'locked' now?\n","Durch Sperren des Gerätes, bestätigen Sie, dass die Kofiguration\nanhand des Validierungsreports geprüft und alle Anforderungen und\nRichtlinien erfüllt werden. Soll das Gerät jetzt gesperrt werden?"},
            {"Checking Firmware Version ...","Überprüfe Firmware Version..."},
            {"Preparing Device ...","Gerät vorbereiten..."},
            {"Reading Configuration","Lese Konfiguration..."},
            {"Reading Offset Table","Lese Offset Tabelle..."},
            {"Send Done Successfully.","Die Daten wurden erfolgreich gesendet."},
            {"Send Cannot be compeleted !","Beim Senden der Daten trat ein Fehler auf!"},
            {"Sending Configuration","Sende Konfiguration..."},
            {"Sending Offset Table","Sende Offset Tabelle..."},
            {"Sending CRC table","Sende CRC Tabelle..."},
            {"Reading PRF","Lese PRF"},
            {"Reading PDF","Lese PDF"},
            {"Reading SMF","Lese SMF"},
            {"Sending PRF","Sende PRF Tabelle..."},
            {"Sending PRF Table","Sende PRF Tabelle..."},
            {"Sending PDF","Sende PDF Tabelle..."},
            {"Sending PDF Table","Sende PDF Tabelle..."},
            {"Sending SMF","Sende SMF Matrix..."},
            {"Sending SMF Matrix","Sende SMF Matrix..."},
            {"Sending Original Configuration","Sende Original Konfiguration..."},
            {"Configuration Data send state : ","Status Konfigurationsdaten senden: "},
            {"PRF Data send state : ","Status PRF Tabelle senden: "},
            {"PDF Data send state : ","Status PDF Tabelle senden: "},
            {"SMF Data send state : ","Status SMF Matrix senden: "},
            {"Reading Firmware","Lese Firmware"},
            {"Sending Firmware","Sende Firmware..."},
            {"Component","Modul"},
            {"Configuration exchanged successfully.","Konfiguration erfolgreich geladen."},
            {"No Project loaded !","Kein Projekt geladen!"},
            {"Cannot generate offset table !","Konnte Offset Tabelle nicht erstellen!\nEs wurden zu viele Parameter exportiert. Bitte reduzieren sie die Anzahl der exportierten Parameter."}
            ,{ "Not connected","Nicht verbunden"},
            {"Not initialized","Nicht initialisiert"},
            {"Device out of sync","Gerät nicht synchron"},
            {"Program out of sync","PLC nicht synchron"},
            {"Device synced","Gerät synchron"},
            {"Save, Send and Validate","Speichern, Senden und Validieren"}
            ,{ "Change lock password","Parameter Lock ändern"}
            ,{ "Sending successful. Start creating Report?", "Senden war erfolgreich. Soll ein Validierungsreport erstellt werden?" },
            {"Device Interface","Verbindungsdialog"},
            {"The device configuration does not match the loaded configuration!","Die Gerätekonfiguration passt nicht zum Geladekonfiguration"},
            { "All PRF and SMF data will be reset to the original file values. Do you want to discard all changes and continue?", "Alle PRF und SMF Daten werden auf die Werte der Originaldateien zurückgesetzt.\nWollen sie alle Änderungen verwerfen und fortfahren?"},
            { "All PRF and SMF data will be reset to the device values. Do you want to discard all changes and continue?", "Alle PRF und SMF Daten werden durch die Werte den verbundenen Gerätes ersetzt.\nWollen sie alle Änderungen verwerfen und fortfahren?" },
            {"All PRF and SMF data going to be changed. Do you want to discard all old data and continue?","Sollen die Änderungen übernommen werden?"},
            {"This firmware version does not support for this functions!","Die Firmware des Gerätes unterstützt dieses Feature nicht."},
            {"This device does not contains any PRF or SMF data.","Das Gerät enthält keine PRF oder SMF Daten."},
            {"Cannot load PRF SMF Data file!","Fehler beim Laden der PRF/SMF Daten."}
            ,{ "Value : ","Wert : "}
            ,{ "Value editor","Editor"}
            ,{ "Password :","Passwort :"}
            ,{ "Input Password", "Passwort eingeben"}
            ,{ "Cannot compile digram.\nPlease correct error(s) in function plane and compile again","Diagramm konnte nicht compiliert werden.\nBitte korrigieren sie etwaige Fehler im Funktionsplan und kompilieren sie das Diagramm."}
            ,{ "Installation","Anlage"}
            ,{ "Customer","Kunde"}
            ,{ "Supplier","Lieferant"}
            ,{ "Installer","Errichter"}
            ,{ "Phone","Telefon"}
            ,{ "AKZ","AKZ"}
            ,{ "Fax","Fax"}
            ,{ "Comments","Kommentar"}
            ,{ "End Customer","Endkunde"}
              
            ,{ "Labelling","Anlagenbezeichnung"}
            ,{ "Location","Aufstellort"}
            ,{ "Create Date","Erstelldatum"}
            ,{ "Contact Details","Ansprechpartner"}
            ,{ "Descriptions","Anlagenbeschreibung"}
            ,{ "Functional characteristics","Funtionale Beschreibung"}
            ,{ "Description", "Beschreibung"}
            ,{"Send Configuration", "Konfiguration senden"}
            ,{"State/CRC change not allowed", "Status-/CRC Änderung nicht freigegeben."},
            { "Sending Configuration done", "Konfiguration gesendet." }
            ,{ "Sending Configuration failed!", "Fehler beim Senden der Konfiguration!"}
            ,{ "Sending PRF Data", "Senden der PRF Daten..." }
            ,{ "Sending PRF done", "PRF Daten gesendet." }
            ,{ "Sending PRF failed !", "Fehler beim Senden der PRF Daten!" },
            { "Sending PDF Data", "Senden der PDF Daten..." },
            { "Sending PDF done", "PDF Daten gesendet." },
            { "Sending PDF failed !", "Fehler beim Senden der PDF Daten!" },    
            { "No SMF Martix loaded !","Keine SMF Matrix vorhanden!"},
            {"Sending SMF done", "SMF Daten gesendet." },
            { "Sending SMF failed !", "Fehler beim Senden der SMF Daten!" },
            { "Generating Report", "Erstellen des Validierungsreports..." }
            ,{ "Generating Report done", "Validierungsreport erstellt."}
            ,{ "Setting device state to RUN", "Ändern des Betriebszustands in RUN..." }
            ,{ "Setting device state to RUN done", "Betriebszustand in RUN geändert." }
            ,{ "Cannot make device state to RUN !", "Fehler beim Ändern des Betriebszustands." }
            ,{ "Locking device","Gerät sperren..."}
            ,{ "Config checked and locked", "Konfiguration geprüft und gesperrt."}
            ,{ "Cannot lock the device !","Fehler beim Sperren des Geräts!"}
            ,{ "Generating Export", "Erstellen des Exports..." }
            ,{ "Generating Export done", "Export erstellt."}
            ,{ "Generating Export Report", "Erstellen des Export Reports..."}
            ,{ "Export Report" , "Export Reports"}
            ,{ "Generating Export Report done", "Export Report erstellt." },
            { "Validate and Save Export", "Validieren und Speichern des Exports..." }
            ,{ "Validate and Save done", "Export validiert und gespeichert." }
            ,{ "Saving Project", "Projekt speichern..." }
            ,{ "Saving Project done", "Projekt gespeichert." }
            ,{ "Sending PMT Configuration", "Senden der PMT Konfiguration..." }
            ,{ "Sending PMT Configuration done", "PMT Konfiguration gesendet." }
            ,{ "Generating PMT Report", "Erstellen des PMT Reports..." }
            ,{ "Generating PMT Report done", "PMT Report erstellt." }
            ,{ "Sequence start", "Sequenzverarbeitung gestartet..." }
            ,{ "Sequence ended Successfully", "Sequenzverarbeitung erfolgreich beendet." }
            ,{"Generating Complete Report", "Erstellen des Vollständigen Reports..."}
            ,{ "By checking this box I accept that the device state/CRC may change during execution of these procedures and new validation report required", "Hiermit wird bestätigt, dass sich die Betriebsart des Gerätes und die CRCs durch die Sequenzverarbeitung ändern können und eine Validierung des Gerätes notwendig ist." }
            ,{ "Apply","Start"}
            ,{ "Generate Validation Report","Validierungsreport erstellen"}
            ,{ "Validation Report","Validierungsreport"}
            ,{ "Change device state to RUN","Betriebsartwechsel in RUN"}
            ,{ "Generate Export Report","Export Report erstellen"}
            ,{ "Save Project","Projekt speichern"}
            ,{ "PMT Batch","PMT Batch"}
            ,{ "Allow Control Panel in PMT","PMT Batch Anzeige in PMT erlauben"}
            ,{ "Execute Batch","Ausführen"}
            ,{ "Report file not saved!","Report noch nicht gespeichert!"}
            ,{ "The device is in stop mode and the authentication needs to change device state. are you sure you want to continue?","Das Gerät befindet sich im Modus 'Stopp', für die Authentifizierung ist das Ändern der Betriebsart notwendig. Möchten sie fortfahren?" }
            ,{ "Cannot do validation check!","Fehler beim Abschluss der PMT Validierung."}
            ,{ "There is error in configuration validating at offset: ","Fehler beim Validieren der Konfiguration, Offset: "}
            ,{ "There is error in Offset Table validating at offset table entry: ","Fehler beim Validieren der Offset Tabelle, Eintrag: "}
            ,{ "Sending Program","Sende Programm..."}
            ,{ "Program Data send state : ","Status Programm senden: "}
            ,{ "Reading Program","Lese Programm..."}
            ,{ "Locking cancelled !","Sperren abgebrochen!"}
            ,{ "Device checked and locked Successfully.","Das Gerät wurde validiert und erfolgreich gesperrt."}
            ,{ "Cannot check and lock the Device!","Das Gerät kann nicht validiert und gesperrt werden!"}
            ,{"Complete Report","Vollständigen Report"},
            { "PMT Report should be generated first!","Bitte erstellen sie zunächst den PMT Report."},
            { "Generate Complete Report","Vollständigen Report erstellen"},
            { "Export Report is not available!","Export Report ist nicht verfügbar" },
            { "Validation Report is not available!","Validierungsreport ist nicht verfügbar"},
            { "Generating Complete Report done","Vollständigenreport erstellt."},
            {"Enter the serial number of the controller","Seriennummer der Steuerung eingeben"},
            {"Enter the variable part of the serial number!","Geben Sie den variablen Anteil der Seriennummer ein!"}
        };

        /// <summary>
        /// Holds one text per language. Each list fills only its own field (ENG, DEU or JP) and
        /// leaves the other two null, so a lookup must read the field that matches the list the
        /// entry came from.
        /// </summary>
        public struct Dict
        {
            /// <summary>
            /// German text; set only in entries stored in ListDictDE.
            /// </summary>
            public string DEU;
            /// <summary>
            /// English text; set only in entries stored in ListDictEN.
            /// </summary>
            public string ENG;
            /// <summary>
            /// Japanese text; set only in entries stored in ListDictJP.
            /// </summary>
            public string JP;
        }
        /// <summary>
        /// FillDictEN overwrites this scratch value before each Add. Dict is a struct, so Add
        /// stores a copy, and later writes here never change entries already in ListDictEN.
        /// </summary>
        public static Dict DictStructEN = new Dict();
        /// <summary>
        /// Maps an entry key (the third child of an XML entry) to its English text. Only FillDictEN
        /// fills it, and Translate reads it for every language code other than 1 and 3.
        /// </summary>
        public static Dictionary<string, FastTranslate.Dict> ListDictEN = new Dictionary<string, FastTranslate.Dict>();
        /// <summary>
        /// Scratch value with the same role as DictStructEN, used by FillDictDE; each Add stores a
        /// copy of it.
        /// </summary>
        public static Dict DictStructDE = new Dict();
        /// <summary>
        /// Maps an entry key to its German text. When a key is missing here, Translate falls back
        /// to the Deutsch table.
        /// </summary>
        public static Dictionary<string, Dict> ListDictDE = new Dictionary<string, Dict>();
        /// <summary>
        /// Scratch value with the same role as DictStructEN, used by FillDictJP; each Add stores a
        /// copy of it.
        /// </summary>
        public static Dict DictStructJP = new Dict();
        /// <summary>
        /// Maps an entry key to its Japanese text. It only receives entries that have exactly four
        /// children, so it can hold fewer keys than the other two lists.
        /// </summary>
        public static Dictionary<string, Dict> ListDictJP = new Dictionary<string, Dict>();

        /// <summary>
        /// Runs once, before the first access to any static member, and only after all the static
        /// field initializers above. The lists it fills therefore already exist. When the file is
        /// missing, no entry is added and nothing is reported.
        /// </summary>
        static FastTranslate()
        {
           
            XmlDocument xml_document = new XmlDocument();
            // With no resolver set, Load does not fetch external DTDs or entities that the file
            // refers to.
            xml_document.XmlResolver = null;
            // The path is the base directory concatenated with the file name. If no file exists at
            // that path, the constructor adds nothing and only the Deutsch table can supply
            // translations.
            if(System.IO.File.Exists(AppDomain.CurrentDomain.BaseDirectory + "DITranslate.xml"))
            {
                // A file that is not well-formed XML makes Load throw inside the type initializer.
                // The first use of FastTranslate then fails with a TypeInitializationException.
                xml_document.Load(AppDomain.CurrentDomain.BaseDirectory + "DITranslate.xml");

                // The element must exist whenever the file does. SelectSingleNode returns null for
                // a path that matches nothing, and reading ChildNodes below would then throw
                // inside the type initializer.
                XmlNode node_Device = xml_document.SelectSingleNode("/Translate/DeviceInterface");


                // Every child of DeviceInterface is visited, including comments and whitespace
                // nodes if they are kept. A child with fewer than three children is skipped.
                foreach (XmlNode item in node_Device.ChildNodes)
                {
                    // Entries are read by position, not by element name. Child 0 is the German
                    // text, child 1 the English text, child 2 the key, and an optional child 3 the
                    // Japanese text.
                    XmlNodeList children = item.ChildNodes;
                    // An entry with too few children cannot supply both a key and the English and
                    // German texts, so it adds nothing to any list.
                    if (children.Count < 3)
                        continue;
                    // Example: children with the texts "Speichern", "Save" and "btnSave" store
                    // ListDictEN["btnSave"].ENG = "Save" here and ListDictDE["btnSave"].DEU =
                    // "Speichern" on the next line. Translate("btnSave", 1) then returns
                    // "Speichern", and Translate("btnSave", 0) returns "Save".
                    FillDictEN(children[1].InnerText, children[2].InnerText);
                    // German is filled under the same key as English, so one key reaches both
                    // languages.
                    FillDictDE(children[0].InnerText, children[2].InnerText);
                    // Japanese is read only when the entry has exactly four children. An entry
                    // with five or more children gets English and German texts but no Japanese
                    // one, and children beyond index 3 are never read.
                    if (item.ChildNodes.Count == 4)
                    {
                        FillDictJP(children[3].InnerText, children[2].InnerText);
                    }
                }

            }
        }
        /// <summary>
        /// warning !!!! convert every thing to EN , master file is always EN and you 
        /// fill in the veriable according to this.
        /// </summary>
        public static void FillDictEN(string ENG, string ID)
        {
          
            // The text is written before the duplicate check. For a key already present, the
            // scratch struct changes but the stored entry does not.
            DictStructEN.ENG = ENG;
            // When a key repeats in the file, the first entry wins and later ones are ignored
            // without notice.
            if (!ListDictEN.ContainsKey(ID))
            {
                // Stores a copy of the scratch struct in which only ENG is set.
                ListDictEN.Add(ID, DictStructEN);
            }

        }
        /// <summary>
        /// Adds the German text DE under ID to ListDictDE, the same way FillDictEN does for
        /// English. The first entry for a key wins and later duplicates are ignored.
        /// </summary>
        public static void FillDictDE(string DE, string ID)
        {
            DictStructDE.DEU = DE;

            // As with English, a repeated key keeps its first German text.
            if (!ListDictDE.ContainsKey(ID))
            {
                ListDictDE.Add(ID, DictStructDE);
            }
        }
        /// <summary>
        /// Adds the Japanese text JP under ID to ListDictJP, the same way as the other two Fill
        /// methods. The static constructor calls it only for entries with four children.
        /// </summary>
        public static void FillDictJP(string JP, string ID)
        {

            DictStructJP.JP = JP;
            // As with the other languages, a repeated key keeps its first Japanese text.
            if (!ListDictJP.ContainsKey(ID))
            {
                ListDictJP.Add(ID, DictStructJP);
            }
        }
        /// <summary>
        /// Returns the text for key text in the given language: 1 selects German, 3 Japanese, and
        /// any other value English. When the key has no entry, or its entry holds null or the
        /// literal marker "&lt;null&gt;", the key itself is returned. Matching is exact and
        /// case-sensitive, since the dictionaries use the default string comparer. A null text
        /// makes ContainsKey throw ArgumentNullException.
        /// </summary>
        public static string Translate(string text, int language)
        {
            // The default label stands before case 3, but C# matches case labels regardless of
            // their order, so 3 still reaches the Japanese branch.
            switch (language)
            {
                case 1:
                    // Only German has a second source. A key missing from the file's table is
                    // looked up in the built-in Deutsch table and, if absent there too, returned
                    // unchanged.
                    if (!ListDictDE.ContainsKey(text))
                    {
                        // Example: with no file entry for either key, Translate("Exit", 1) gives
                        // "Beenden" from Deutsch, while Translate("Unknown", 1) gives "Unknown".
                        return  (Deutsch.ContainsKey(text) ? Deutsch[text] : text);
                    }
                    else
                        if (ListDictDE[text].DEU == "<null>" || ListDictDE[text].DEU == null) return text;
                    // Reached only for a usable German text. A file entry holding "<null>" returns
                    // the key and does not fall back to Deutsch, so "<null>" in the file hides the
                    // built-in German text for that key.
                    return ListDictDE[text].DEU;
                // Covers 0, 2 and every value other than 1 and 3, so an unrecognised language code
                // yields English or the key unchanged, with no error.
                default:
                        // English has no built-in table; a key missing from ListDictEN is returned
                        // as it is.
                        if (!ListDictEN.ContainsKey(text)) {
                            return text;
                        }
                        else
                        if (ListDictEN[text].ENG == "<null>" || ListDictEN[text].ENG == null) return text;
                        // Reached only when the entry's English text is neither null nor "<null>".
                        return ListDictEN[text].ENG;
                // Japanese likewise has no built-in table. Keys from entries without a fourth
                // child are absent here and come back unchanged.
                case 3:
                    if (!ListDictJP.ContainsKey(text)) {return text;}
                    else
                        if (ListDictJP[text].JP == "<null>" || ListDictJP[text].JP == null) return text;
                    // Reached only when the entry's Japanese text is neither null nor "<null>".
                    return ListDictJP[text].JP;
            }
        }
        
    }
}
