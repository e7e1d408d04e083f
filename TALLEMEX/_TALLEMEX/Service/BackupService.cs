/*
 * Stores app data as JSON files with the .CIO extension in a folder supplied by a platform
 * service, and exports contact and participant lists as one-sheet .xlsx workbooks into the
 * download folder. Each backup file name is built from the model type's name plus an optional
 * suffix, so a write and its matching read must use the same type and suffix to reach the same
 * file. Reads fall back to a new instance or an empty list when the file is absent, and writes
 * replace the whole file. The two delete methods remove backup files unless the path contains a
 * keyword from their keep lists. Each Excel export builds the workbook, worksheet and sheet entry
 * in order, then places every cell through InsertCell, which turns zero-based column numbers into
 * letters with GetColumnName.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using _TALLEMEX.Abstractions;
using _TALLEMEX.Abstractions.SerializeModelOffline;
using _TALLEMEX.Models;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Xamarin.Forms;
using Cell = DocumentFormat.OpenXml.Spreadsheet.Cell;

namespace _TALLEMEX.Service
{

    /// <summary>
    /// Holds no state beyond the platform service, so every call rebuilds its paths and reopens its
    /// files; nothing is cached between calls.
    /// </summary>
    public class BackupService
    {
        /// <summary>
        /// Resolved through the Xamarin.Forms DependencyService when a BackupService is created.
        /// ReadLocationFile is joined to file names by plain string concatenation, so its result
        /// must end with a directory separator for the backups to land inside that folder.
        /// ReadDownloadDir goes through Path.Combine instead, so it needs no trailing separator.
        /// </summary>
        IConnectFileService FileNameBackup = DependencyService.Get<IConnectFileService>();

        /// <summary>
        /// Reads the single-object backup written by WriteLastBackup(NewBackup) for the same type.
        /// If the file is missing, it returns a freshly constructed instance, which needs a public
        /// parameterless constructor. If reading or parsing throws, it returns null.
        /// </summary>
        public TViewModel ReadLastBackup<TViewModel>() where TViewModel : ModelBackup
        {
            TViewModel readContent = default(TViewModel);
            Type typeParameterType = typeof(TViewModel);

            readContent = Activator.CreateInstance(typeParameterType) as TViewModel;

            // The file name uses the last dot-separated part of the type's full name. For a type
            // A.B.Foo the path is the location followed by data.backupLastFoo.CIO.
            string path = FileNameBackup.ReadLocationFile() + "data.backupLast" + typeParameterType.FullName.ToString().Split('.').Last() + ".CIO";

            if (File.Exists(path))
            {
                using (var stream = new FileStream(path, FileMode.Open, FileAccess.Read))
                {
                    try
                    {
                        using (TextReader tr = new StreamReader(stream))
                        {
                            // A file holding only the JSON literal null, or no JSON at all, makes
                            // this null rather than the fresh instance.
                            readContent = JsonConvert.DeserializeObject<TViewModel>(tr.ReadToEnd());
                        }
                    }
                    catch (Exception)
                    {
                        // Any exception, including malformed JSON, ends in null here, so callers
                        // must handle null after a file was found.
                        readContent = default(TViewModel);
                    }
                }
            }
            return readContent;
        }

        /// <summary>
        /// Reads the keyed single-object backup written by WriteLastBackup(NewBackup, args). It
        /// falls back to a new instance when no file exists and to null when parsing fails, the
        /// same as the parameterless overload.
        /// </summary>
        public TViewModel ReadLastBackup<TViewModel>(string args) where TViewModel : ModelBackup
        {
            TViewModel readContent = default(TViewModel);
            Type typeParameterType = typeof(TViewModel);

            readContent = Activator.CreateInstance(typeParameterType) as TViewModel;

            string diretorioAtual = FileNameBackup.ReadLocationFile();

            // Uses Type.Name rather than the last part of FullName, and adds ModelSingle before
            // the key. For type Foo and args "42" the file is data.backupLastFooModelSingle42.CIO,
            // so the file never clashes with the unkeyed single-object file of the same type.
            string path = diretorioAtual + "data.backupLast" + typeParameterType.Name.ToString() + "ModelSingle" + args + ".CIO"; ;

            if (File.Exists(path))
            {
                using (var stream = new FileStream(path, FileMode.Open, FileAccess.Read))
                {
                    try
                    {
                        using (TextReader tr = new StreamReader(stream))
                        {
                            readContent = JsonConvert.DeserializeObject<TViewModel>(tr.ReadToEnd());
                        }
                    }
                    catch (Exception)
                    {
                        readContent = default(TViewModel);
                    }
                }
            }
            return readContent;
        }

        /// <summary>
        /// List overload; callers reach it by passing a bool, which sets it apart from the
        /// string-keyed single-object read. It returns an empty list when the file is missing or
        /// cannot be parsed, never null from those paths.
        /// </summary>
        public IEnumerable<TViewModel> ReadLastBackup<TViewModel>(bool IsENumerable, string args = "") where TViewModel : ModelBackup
        {
            Type typeParameterType = typeof(TViewModel);

            IEnumerable<TViewModel> readContent = Activator.CreateInstance(typeParameterType) as IEnumerable<TViewModel>;
            // The list starts empty so that a missing file yields an empty sequence.
            readContent = new List<TViewModel>();

            // The key goes right after the type name with no ModelSingle marker. With the default
            // empty args the path equals the one the parameterless single-object read and write
            // use for the same type, so a list backup and a single backup of one type share a file
            // unless args is set.
            string path = FileNameBackup.ReadLocationFile() + "data.backupLast" + typeParameterType.FullName.ToString().Split('.').Last() + args + ".CIO";


            if (File.Exists(path))
            {
                using (var stream = new FileStream(path, FileMode.Open, FileAccess.Read))
                {
                    try
                    {
                        using (TextReader tr = new StreamReader(stream))
                        {
                            // The whole file is read as a JSON array into a List; a file written
                            // by the single-object overloads holds an object instead, fails to
                            // parse here, and takes the catch branch.
                            readContent = JsonConvert.DeserializeObject<List<TViewModel>>(tr.ReadToEnd());
                        }
                    }
                    catch (Exception)
                    {
                        // Parsing or I/O failures are replaced by an empty list, so callers cannot
                        // tell a corrupt file from an absent one.
                        readContent = new List<TViewModel>();
                    }
                }
            }
            return readContent;
        }

        /// <summary>
        /// Writes one object under the keyed name that ReadLastBackup&lt;T&gt;(args) reads. It
        /// returns the same instance it was given whether or not the write succeeded, because
        /// exceptions are caught and discarded.
        /// </summary>
        public TViewModel WriteLastBackup<TViewModel>(TViewModel NewBackup, string args) where TViewModel : ModelBackup
        {
            Type typeParameterType = typeof(TViewModel);

            Activator.CreateInstance(typeParameterType);

            string diretorioAtual = FileNameBackup.ReadLocationFile();

            // Must stay in step with the path built in the keyed read overload: Type.Name, then
            // ModelSingle, then args, then .CIO.
            string path = diretorioAtual + "data.backupLast" + typeParameterType.Name.ToString() + "ModelSingle" + args + ".CIO";

            try
            {
                // FileMode.Create truncates an existing file, so each call replaces the previous
                // backup instead of appending to it.
                using (var stream = new FileStream(path, FileMode.Create, FileAccess.Write))
                {
                    using (TextWriter tw = new StreamWriter(stream))
                    {
                        // The serializer gets IgnorePropertiesResolver built with the property
                        // names Dispatcher and BindingContext as its contract resolver. Json.NET
                        // ignores the trailing newline that WriteLine adds when the file is read
                        // back.
                        tw.WriteLine(JsonConvert.SerializeObject(NewBackup, new JsonSerializerSettings { ContractResolver = new IgnorePropertiesResolver(new[] { "Dispatcher", "BindingContext" }) }));
                    }
                }
            }
            catch (System.Exception ex)
            {
            }
            return NewBackup;
        }

        /// <summary>
        /// Unkeyed counterpart of the overload above, read back by the parameterless
        /// ReadLastBackup&lt;T&gt;(). Write failures are swallowed, and the argument is returned as
        /// is.
        /// </summary>
        public TViewModel WriteLastBackup<TViewModel>(TViewModel NewBackup) where TViewModel : ModelBackup
        {
            Type typeParameterType = typeof(TViewModel);

            Activator.CreateInstance(typeParameterType);

            // Same naming as the parameterless read: the last segment of FullName with no key.
            string path = FileNameBackup.ReadLocationFile() + "data.backupLast" + typeParameterType.FullName.ToString().Split('.').Last() + ".CIO";

            try
            {
                using (var stream = new FileStream(path, FileMode.Create, FileAccess.Write))
                {
                    using (TextWriter tw = new StreamWriter(stream))
                    {
                        tw.WriteLine(JsonConvert.SerializeObject(NewBackup, new JsonSerializerSettings { ContractResolver = new IgnorePropertiesResolver(new[] { "Dispatcher", "BindingContext" }) }));
                    }
                }
            }
            catch (System.Exception ex)
            {
            }

            return NewBackup;
        }

        /// <summary>
        /// Writes a whole sequence as one JSON array, read back by the list overload of
        /// ReadLastBackup with the same args. The sequence is enumerated once during serialization,
        /// and the same reference is returned.
        /// </summary>
        public IEnumerable<TViewModel> WriteLastBackup<TViewModel>(IEnumerable<TViewModel> NewBackup, string args = "") where TViewModel : ModelBackup
        {
            Type typeParameterType = typeof(TViewModel);

            string diretorioAtual = FileNameBackup.ReadLocationFile();

            // With args left empty this targets the same file as the unkeyed single-object write
            // for this type, so whichever write runs last decides what each read finds.
            string path = diretorioAtual + "data.backupLast" + typeParameterType.FullName.ToString().Split('.').Last() + args + ".CIO";

            try
            {
                using (var stream = new FileStream(path, FileMode.Create, FileAccess.Write))
                {
                    using (TextWriter tw = new StreamWriter(stream))
                    {
                        // Uses the same resolver setup as the single-object writes so that list
                        // items and single objects are serialized the same way.
                        tw.WriteLine(JsonConvert.SerializeObject(NewBackup, new JsonSerializerSettings { ContractResolver = new IgnorePropertiesResolver(new[] { "Dispatcher", "BindingContext" }) }));
                    }
                }
            }
            catch (System.Exception ex)
            {
            }

            return NewBackup;
        }


        /// <summary>
        /// Removes every .CIO file under the backup location, including subfolders, except those
        /// whose upper-cased full path contains LANGUAGE, VERSIONAPPMODEL, MAILINGCHECKMODEL or
        /// PUSHMODEL. Failures are ignored both per file and for the enumeration as a whole, so the
        /// method never throws.
        /// </summary>
        public void DeleteFilesBackup()
        {
            try
            {
                foreach (var file in Directory.EnumerateFiles(FileNameBackup.ReadLocationFile(), "*.CIO", SearchOption.AllDirectories))
                {
                    // The test is a substring match on the whole path, not only the file name. A
                    // kept keyword appearing in a folder name therefore protects every file in
                    // that folder.
                    if (!file.ToUpper().Contains("LANGUAGE") && !file.ToUpper().Contains("VERSIONAPPMODEL") && !file.ToUpper().Contains("MAILINGCHECKMODEL") && !file.ToUpper().Contains("PUSHMODEL"))
                    {
                        try
                        {
                            // Each delete has its own try so that one locked file does not stop
                            // the loop from removing the rest.
                            File.Delete(file);
                        }
                        catch
                        {
                        }
                    }
                }
            }
            catch
            {
            };

        }

        /// <summary>
        /// Similar clearing with a longer keep list, which adds user device, login, personal data,
        /// notification, contact acceptance, app use and access request keywords. Unlike
        /// DeleteFilesBackup it has no try/catch, so an enumeration or delete failure reaches the
        /// caller and stops the loop partway.
        /// </summary>
        public void DeleteFilesBackupTrocarEventos()
        {

            foreach (var file in Directory.EnumerateFiles(FileNameBackup.ReadLocationFile(), "*.CIO", SearchOption.AllDirectories))
            {
                // Each keyword is compared against the upper-cased full path, so keywords must be
                // written in upper case to match anything.
                if (!file.ToUpper().Contains("PUSHMODEL")
                    && !file.ToUpper().Contains("VERSIONAPPMODEL")
                    && !file.ToUpper().Contains("USERDEVICE")
                    && !file.ToUpper().Contains("LOGIN")
                    && !file.ToUpper().Contains("DADOSPESSOAIS")
                    && !file.ToUpper().Contains("MAILINGCHECKMODEL")
                    && !file.ToUpper().Contains("NOTIFICA")
                    && !file.ToUpper().Contains("ACCEPTCONTACTUSER")
                    && !file.ToUpper().Contains("USEAPPMODEL")
                    && !file.ToUpper().Contains("ACESSAPPREQUESTS")
                    && !file.ToUpper().Contains("LANGUAGE")
                    )
                {
                    File.Delete(file);
                }
            }
        }

        /// <summary>
        /// Writes raw bytes to the given file name in the download folder, replacing any existing
        /// file of that name, and returns the full path. Errors are rethrown with throw, which
        /// keeps the original stack trace.
        /// </summary>
        public string SaveFile(byte[] pdfByteArray, string fileName)
        {
            var fullpath = Path.Combine(FileNameBackup.ReadDownloadDir(), fileName);

            try
            {
                File.WriteAllBytes(fullpath, pdfByteArray);
            }
            catch (Exception e)
            {
                throw;
            }

            return fullpath;
        }

        /// <summary>
        /// Exports contacts to a sheet named Contatos with six columns, NOME, CARGO, EMPRESA,
        /// E-MAIL, CELULAR and EVENTO in columns A to F. Row 1 holds the headers and each contact
        /// takes one row from row 2 on.
        /// </summary>
        public string SaveExcelFileContacts(IEnumerable<Contato> contatos, string fileName)
        {
            var downloadDir = FileNameBackup.ReadDownloadDir();
            var fullpath = Path.Combine(downloadDir, fileName);

            // First deletes every .xlsx in the download folder or its subfolders whose upper-cased
            // path contains CONTATOS. A target file name containing that word is removed as well
            // before being recreated.
            foreach (var file in Directory.EnumerateFiles(downloadDir, "*.xlsx", SearchOption.AllDirectories))
            {
                if (file.ToUpper().Contains("CONTATOS"))
                {
                    File.Delete(file);
                }
            }

            // The parts are created in a fixed order: the workbook part, then the worksheet part
            // with an empty SheetData, then the Sheets list. The Sheet entry links to the
            // worksheet by the relationship id from GetIdOfPart, and without it the worksheet
            // would not appear as a tab.
            SpreadsheetDocument spreadSheet = SpreadsheetDocument.Create(fullpath, SpreadsheetDocumentType.Workbook);

            WorkbookPart workbookPart = spreadSheet.AddWorkbookPart();
            workbookPart.Workbook = new Workbook();

            WorksheetPart worksheetPart = workbookPart.AddNewPart<WorksheetPart>();
            worksheetPart.Worksheet = new Worksheet(new SheetData());

            Sheets sheets = spreadSheet.WorkbookPart.Workbook.AppendChild(new Sheets());

            Sheet sheet = new Sheet() { Id = spreadSheet.WorkbookPart.GetIdOfPart(worksheetPart), SheetId = 1, Name = "Contatos" };
            sheets.Append(sheet);

            // Header cells use zero-based column numbers that InsertCell turns into letters, so
            // column 0 of row 1 becomes cell A1.
            Cell cellNome = InsertCell(1, 0, worksheetPart.Worksheet);
            cellNome.CellValue = new CellValue("NOME");
            cellNome.DataType = CellValues.String;

            Cell cellCargo = InsertCell(1, 1, worksheetPart.Worksheet);
            cellCargo.CellValue = new CellValue("CARGO");
            cellCargo.DataType = CellValues.String;

            Cell cellEmpresa = InsertCell(1, 2, worksheetPart.Worksheet);
            cellEmpresa.CellValue = new CellValue("EMPRESA");
            cellEmpresa.DataType = CellValues.String;

            Cell cellEmail = InsertCell(1, 3, worksheetPart.Worksheet);
            cellEmail.CellValue = new CellValue("E-MAIL");
            cellEmail.DataType = CellValues.String;

            Cell cellCelular = InsertCell(1, 4, worksheetPart.Worksheet);
            cellCelular.CellValue = new CellValue("CELULAR");
            cellCelular.DataType = CellValues.String;

            Cell cellNomeEvento = InsertCell(1, 5, worksheetPart.Worksheet);
            cellNomeEvento.CellValue = new CellValue("EVENTO");
            cellNomeEvento.DataType = CellValues.String;

            // Data starts at row 2 because row 1 holds the headers. The counter is uint to match
            // Row.RowIndex.
            uint currentRowIndex = 2;
            foreach (var contato in contatos)
            {
                Cell NomeCell = InsertCell(currentRowIndex, 0, worksheetPart.Worksheet);
                NomeCell.CellValue = new CellValue(contato.NomePessoa);
                NomeCell.DataType = CellValues.String;

                Cell CargoCell = InsertCell(currentRowIndex, 1, worksheetPart.Worksheet);
                CargoCell.CellValue = new CellValue(contato.CargoPessoa);
                CargoCell.DataType = CellValues.String;

                Cell EmpresaCell = InsertCell(currentRowIndex, 2, worksheetPart.Worksheet);
                EmpresaCell.CellValue = new CellValue(contato.NomeFantasia);
                EmpresaCell.DataType = CellValues.String;

                Cell EmailCell = InsertCell(currentRowIndex, 3, worksheetPart.Worksheet);
                EmailCell.CellValue = new CellValue(contato.EmailUsuario);
                EmailCell.DataType = CellValues.String;

                Cell CelularCell = InsertCell(currentRowIndex, 4, worksheetPart.Worksheet);
                CelularCell.CellValue = new CellValue(contato.CelularUsuario);
                CelularCell.DataType = CellValues.String;

                Cell EventoCell = InsertCell(currentRowIndex, 5, worksheetPart.Worksheet);
                EventoCell.CellValue = new CellValue(contato.NomeEvento);
                EventoCell.DataType = CellValues.String;

                currentRowIndex++;
            }

            // Saving and then closing writes the package to disk. The returned path is only
            // complete once Close has run.
            workbookPart.Workbook.Save();
            spreadSheet.Close();

            return fullpath;
        }

        /// <summary>
        /// Builds a 14-column participant report, A to N, for one event. Company data is always
        /// filled, while personal columns depend on the event's tipoevento and on the guest's
        /// entries in contatos.Accepts.
        /// </summary>
        public string SaveExcelFileGuestsReport(ReportModelGustsResult contatos, string fileName, Eventos eventoAtual)
        {
            var downloadDir = FileNameBackup.ReadDownloadDir();
            var fullpath = Path.Combine(downloadDir, fileName);

            // Clears earlier report files in the download folder before the workbook is created at
            // the same path.
            foreach (var file in Directory.EnumerateFiles(downloadDir, ".xlsx", SearchOption.AllDirectories))
            {
                if (file.ToUpper().Contains(fileName))
                {
                    File.Delete(file);
                }
            }

            SpreadsheetDocument spreadSheet = SpreadsheetDocument.Create(fullpath, SpreadsheetDocumentType.Workbook);

            WorkbookPart workbookPart = spreadSheet.AddWorkbookPart();
            workbookPart.Workbook = new Workbook();

            WorksheetPart worksheetPart = workbookPart.AddNewPart<WorksheetPart>();
            worksheetPart.Worksheet = new Worksheet(new SheetData());

            Sheets sheets = spreadSheet.WorkbookPart.Workbook.AppendChild(new Sheets());

            Sheet sheet = new Sheet() { Id = spreadSheet.WorkbookPart.GetIdOfPart(worksheetPart), SheetId = 1, Name = "Participantes" };
            sheets.Append(sheet);

            // Column A holds the event name, repeated on every data row, and the headers run from
            // EVENTO in A to TELEFONE in N.
            Cell cellNomeEvento = InsertCell(1, 0, worksheetPart.Worksheet);
            cellNomeEvento.CellValue = new CellValue("EVENTO");
            cellNomeEvento.DataType = CellValues.String;

            Cell cellNome = InsertCell(1, 1, worksheetPart.Worksheet);
            cellNome.CellValue = new CellValue("NOME");
            cellNome.DataType = CellValues.String;

            Cell cellCargo = InsertCell(1, 2, worksheetPart.Worksheet);
            cellCargo.CellValue = new CellValue("CARGO");
            cellCargo.DataType = CellValues.String;

            Cell cellEmail = InsertCell(1, 3, worksheetPart.Worksheet);
            cellEmail.CellValue = new CellValue("E-MAIL");
            cellEmail.DataType = CellValues.String;

            Cell cellCNPJ = InsertCell(1, 4, worksheetPart.Worksheet);
            cellCNPJ.CellValue = new CellValue("CNPJ");
            cellCNPJ.DataType = CellValues.String;

            Cell cellRazaoSocial = InsertCell(1, 5, worksheetPart.Worksheet);
            cellRazaoSocial.CellValue = new CellValue("RAZÃO SOCIAL");
            cellRazaoSocial.DataType = CellValues.String;

            Cell cellEmpresa = InsertCell(1, 6, worksheetPart.Worksheet);
            cellEmpresa.CellValue = new CellValue("NOME FANTASIA");
            cellEmpresa.DataType = CellValues.String;

            Cell cellSegmento = InsertCell(1, 7, worksheetPart.Worksheet);
            cellSegmento.CellValue = new CellValue("SEGMENTO");
            cellSegmento.DataType = CellValues.String;

            Cell cellNivelPoder = InsertCell(1, 8, worksheetPart.Worksheet);
            cellNivelPoder.CellValue = new CellValue("NIVEL PODER");
            cellNivelPoder.DataType = CellValues.String;

            Cell cellCidade = InsertCell(1, 9, worksheetPart.Worksheet);
            cellCidade.CellValue = new CellValue("CIDADE");
            cellCidade.DataType = CellValues.String;

            Cell cellEstado = InsertCell(1, 10, worksheetPart.Worksheet);
            cellEstado.CellValue = new CellValue("ESTADO");
            cellEstado.DataType = CellValues.String;

            Cell cellPais = InsertCell(1, 11, worksheetPart.Worksheet);
            cellPais.CellValue = new CellValue("PAIS");
            cellPais.DataType = CellValues.String;

            Cell cellCelular = InsertCell(1, 12, worksheetPart.Worksheet);
            cellCelular.CellValue = new CellValue("CELULAR");
            cellCelular.DataType = CellValues.String;

            Cell cellTelefone = InsertCell(1, 13, worksheetPart.Worksheet);
            cellTelefone.CellValue = new CellValue("TELEFONE");
            cellTelefone.DataType = CellValues.String;


            uint currentRowIndex = 2;
            foreach (var contato in contatos.Guests)
            {
                Cell NomeEventoCell = InsertCell(currentRowIndex, 0, worksheetPart.Worksheet);
                NomeEventoCell.CellValue = new CellValue(eventoAtual.nomeevento);
                NomeEventoCell.DataType = CellValues.String;

                Cell NomeCell = InsertCell(currentRowIndex, 1, worksheetPart.Worksheet);

                // When tipoevento is 3147, name and cargo are written only if Accepts has a record
                // for this guest's codigousuario whose descricaoregistro is Telefone or E-mail;
                // otherwise the cell gets an empty string. For example, a guest with only an
                // E-mail record gets name, cargo and e-mail, while CELULAR and TELEFONE stay
                // empty.
                if (eventoAtual.tipoevento == 3147 && contatos.Accepts.Where(x => x.codigousuario == contato.codigousuario && (x.descricaoregistro == "Telefone" || x.descricaoregistro == "E-mail")).Count() > 0)
                {
                    NomeCell.CellValue = new CellValue(contato.nomeusuario);
                }
                else
                {                    
                    NomeCell.CellValue = new CellValue(string.Empty);
                }

                // For any other tipoevento this second check overwrites the value from the block
                // above with the real one, so the Accepts filter only matters for 3147.
                if (eventoAtual.tipoevento != 3147)
                {
                    NomeCell.CellValue = new CellValue(contato.nomeusuario);
                }

                NomeCell.DataType = CellValues.String;

                Cell CargoCell = InsertCell(currentRowIndex, 2, worksheetPart.Worksheet);

                if (eventoAtual.tipoevento == 3147 && contatos.Accepts.Where(x => x.codigousuario == contato.codigousuario && (x.descricaoregistro == "Telefone" || x.descricaoregistro == "E-mail")).Count() > 0)
                {
                    CargoCell.CellValue = new CellValue(contato.cargoevento);
                }
                else
                {
                    CargoCell.CellValue = new CellValue(string.Empty);
                }

                if (eventoAtual.tipoevento != 3147)
                {
                    CargoCell.CellValue = new CellValue(contato.cargoevento);
                }

                CargoCell.DataType = CellValues.String;

                Cell EmailCell = InsertCell(currentRowIndex, 3, worksheetPart.Worksheet);

                // E-mail is narrower than name and cargo: it needs an Accepts record whose
                // descricaoregistro is E-mail, and a Telefone record alone leaves it empty.
                if (eventoAtual.tipoevento == 3147 && contatos.Accepts.Where(x => x.codigousuario == contato.codigousuario && x.descricaoregistro == "E-mail").Count() > 0)
                {
                    EmailCell.CellValue = new CellValue(contato.emailusuario);
                }
                else
                {
                    EmailCell.CellValue = new CellValue(string.Empty);
                }

                if (eventoAtual.tipoevento != 3147)
                {
                    EmailCell.CellValue = new CellValue(contato.emailusuario);
                }

                EmailCell.DataType = CellValues.String;

                // Columns E to L, CNPJ through PAIS, are written unconditionally for every event
                // type.
                Cell EmpresaCnpj = InsertCell(currentRowIndex, 4, worksheetPart.Worksheet);
                EmpresaCnpj.CellValue = new CellValue(contato.cnpj);
                EmpresaCnpj.DataType = CellValues.String;

                Cell EmpresaRazaoSocial = InsertCell(currentRowIndex, 5, worksheetPart.Worksheet);
                EmpresaRazaoSocial.CellValue = new CellValue(contato.razaosocial);
                EmpresaRazaoSocial.DataType = CellValues.String;

                Cell EmpresaFantasia = InsertCell(currentRowIndex, 6, worksheetPart.Worksheet);
                EmpresaFantasia.CellValue = new CellValue(contato.nomefantasia);
                EmpresaFantasia.DataType = CellValues.String;

                Cell EmpresaSegmento = InsertCell(currentRowIndex, 7, worksheetPart.Worksheet);
                EmpresaSegmento.CellValue = new CellValue(contato.segmentonome);
                EmpresaSegmento.DataType = CellValues.String;

                Cell EmpresaNivelPoder = InsertCell(currentRowIndex, 8, worksheetPart.Worksheet);
                EmpresaNivelPoder.CellValue = new CellValue(contato.administracaoempresanome);
                EmpresaNivelPoder.DataType = CellValues.String;

                Cell EmpresaCidade = InsertCell(currentRowIndex, 9, worksheetPart.Worksheet);
                EmpresaCidade.CellValue = new CellValue(contato.cidade);
                EmpresaCidade.DataType = CellValues.String;

                Cell EmpresaUf = InsertCell(currentRowIndex, 10, worksheetPart.Worksheet);
                EmpresaUf.CellValue = new CellValue(contato.estado);
                EmpresaUf.DataType = CellValues.String;

                Cell EmpresaPais = InsertCell(currentRowIndex, 11, worksheetPart.Worksheet);
                EmpresaPais.CellValue = new CellValue(contato.pais);
                EmpresaPais.DataType = CellValues.String;

                Cell CelularCell = InsertCell(currentRowIndex, 12, worksheetPart.Worksheet);

                // Mobile number is shown under 3147 only when a Telefone record exists for the
                // guest.
                if (eventoAtual.tipoevento == 3147 && contatos.Accepts.Where(x => x.codigousuario == contato.codigousuario && x.descricaoregistro == "Telefone").Count() > 0)
                {
                    CelularCell.CellValue = new CellValue(contato.celularusuario);
                }
                else
                {
                    CelularCell.CellValue = new CellValue(string.Empty);
                }

                if (eventoAtual.tipoevento != 3147)
                {
                    CelularCell.CellValue = new CellValue(contato.celularusuario);
                }

                CelularCell.DataType = CellValues.String;


                // Despite the variable name, column N is the TELEFONE header and receives
                // telefoneusuario, under the same Telefone record rule as CELULAR.
                Cell EventoCell = InsertCell(currentRowIndex, 13, worksheetPart.Worksheet);

                if (eventoAtual.tipoevento == 3147 && contatos.Accepts.Where(x => x.codigousuario == contato.codigousuario && x.descricaoregistro == "Telefone").Count() > 0)
                {
                    EventoCell.CellValue = new CellValue(contato.telefoneusuario);
                }
                else
                {
                    EventoCell.CellValue = new CellValue(string.Empty);
                }

                if (eventoAtual.tipoevento != 3147)
                {
                    EventoCell.CellValue = new CellValue(contato.telefoneusuario);
                }

                EventoCell.DataType = CellValues.String;

                currentRowIndex++;
            }

            workbookPart.Workbook.Save();
            spreadSheet.Close();

            return fullpath;
        }

        /// <summary>
        /// Exports grouped participants to a three-column Participantes sheet, NOME, CARGO and
        /// EMPRESA. Unlike the other exports, no existing .xlsx is deleted first.
        /// </summary>
        public string SaveExcelFileGuests(IEnumerable<ParticipantesAgrupados> participante, string fileName)
        {
            var fullpath = Path.Combine(FileNameBackup.ReadDownloadDir(), fileName);

            SpreadsheetDocument spreadSheet = SpreadsheetDocument.Create(fullpath, SpreadsheetDocumentType.Workbook);

            WorkbookPart workbookPart = spreadSheet.AddWorkbookPart();
            workbookPart.Workbook = new Workbook();

            WorksheetPart worksheetPart = workbookPart.AddNewPart<WorksheetPart>();
            worksheetPart.Worksheet = new Worksheet(new SheetData());

            Sheets sheets = spreadSheet.WorkbookPart.Workbook.AppendChild(new Sheets());

            Sheet sheet = new Sheet() { Id = spreadSheet.WorkbookPart.GetIdOfPart(worksheetPart), SheetId = 1, Name = "Participantes" };
            sheets.Append(sheet);

            Cell cellNome = InsertCell(1, 0, worksheetPart.Worksheet);
            cellNome.CellValue = new CellValue("NOME");
            cellNome.DataType = CellValues.String;

            Cell cellCargo = InsertCell(1, 1, worksheetPart.Worksheet);
            cellCargo.CellValue = new CellValue("CARGO");
            cellCargo.DataType = CellValues.String;

            Cell cellEmpresa = InsertCell(1, 2, worksheetPart.Worksheet);
            cellEmpresa.CellValue = new CellValue("EMPRESA");
            cellEmpresa.DataType = CellValues.String;

            uint currentRowIndex = 2;
            foreach (var contato in participante)
            {
                Cell NomeCell = InsertCell(currentRowIndex, 0, worksheetPart.Worksheet);
                NomeCell.CellValue = new CellValue(contato.NomePessoaEmpresa);
                NomeCell.DataType = CellValues.String;

                Cell CargoCell = InsertCell(currentRowIndex, 1, worksheetPart.Worksheet);
                // Cargo comes from the first member of the group. The null-conditional operators
                // turn a null or empty Participantes into a null value instead of throwing.
                CargoCell.CellValue = new CellValue(contato.Participantes?.FirstOrDefault()?.CargoPessoa);
                CargoCell.DataType = CellValues.String;

                Cell EmpresaCell = InsertCell(currentRowIndex, 2, worksheetPart.Worksheet);
                EmpresaCell.CellValue = new CellValue(contato.NomeFantasia);
                EmpresaCell.DataType = CellValues.String;

                currentRowIndex++;
            }

            workbookPart.Workbook.Save();
            spreadSheet.Close();

            return fullpath;
        }

        /// <summary>
        /// Flat-list counterpart of the grouped overload, with the same sheet name and columns.
        /// Cargo is read from each participant directly.
        /// </summary>
        public string SaveExcelFileGuests(IEnumerable<Participantes> participante, string fileName)
        {
            var fullpath = Path.Combine(FileNameBackup.ReadDownloadDir(), fileName);

            SpreadsheetDocument spreadSheet = SpreadsheetDocument.Create(fullpath, SpreadsheetDocumentType.Workbook);

            WorkbookPart workbookPart = spreadSheet.AddWorkbookPart();
            workbookPart.Workbook = new Workbook();

            WorksheetPart worksheetPart = workbookPart.AddNewPart<WorksheetPart>();
            worksheetPart.Worksheet = new Worksheet(new SheetData());

            Sheets sheets = spreadSheet.WorkbookPart.Workbook.AppendChild(new Sheets());

            Sheet sheet = new Sheet() { Id = spreadSheet.WorkbookPart.GetIdOfPart(worksheetPart), SheetId = 1, Name = "Participantes" };
            sheets.Append(sheet);

            Cell cellNome = InsertCell(1, 0, worksheetPart.Worksheet);
            cellNome.CellValue = new CellValue("NOME");
            cellNome.DataType = CellValues.String;

            Cell cellCargo = InsertCell(1, 1, worksheetPart.Worksheet);
            cellCargo.CellValue = new CellValue("CARGO");
            cellCargo.DataType = CellValues.String;

            Cell cellEmpresa = InsertCell(1, 2, worksheetPart.Worksheet);
            cellEmpresa.CellValue = new CellValue("EMPRESA");
            cellEmpresa.DataType = CellValues.String;

            uint currentRowIndex = 2;
            foreach (var contato in participante)
            {
                Cell NomeCell = InsertCell(currentRowIndex, 0, worksheetPart.Worksheet);
                NomeCell.CellValue = new CellValue(contato.NomePessoa);
                NomeCell.DataType = CellValues.String;

                Cell CargoCell = InsertCell(currentRowIndex, 1, worksheetPart.Worksheet);
                CargoCell.CellValue = new CellValue(contato?.CargoPessoa);
                CargoCell.DataType = CellValues.String;

                Cell EmpresaCell = InsertCell(currentRowIndex, 2, worksheetPart.Worksheet);
                EmpresaCell.CellValue = new CellValue(contato.NomeFantasia);
                EmpresaCell.DataType = CellValues.String;

                currentRowIndex++;
            }

            workbookPart.Workbook.Save();
            spreadSheet.Close();

            return fullpath;
        }

        /// <summary>
        /// Returns the cell at the given one-based row and zero-based column, creating the row and
        /// cell if needed. All exports call it row by row in increasing order and column by column
        /// left to right, which keeps rows and cells in the order the spreadsheet needs.
        /// </summary>
        private Cell InsertCell(uint rowIndex, uint columnIndex, Worksheet worksheet)
        {
            Row row = null;
            SheetData sheetData = worksheet.GetFirstChild<SheetData>();

            // Finds an existing row by RowIndex. A new row is appended at the end, so rows stay
            // sorted only because callers never go back to a lower row number.
            row = sheetData.Elements<Row>().FirstOrDefault(r => r.RowIndex == rowIndex);

            if (row == null)
            {
                row = new Row { RowIndex = rowIndex };
                sheetData.Append(row);
            }

            string columnName = GetColumnName((int)columnIndex);
            // Builds an A1-style reference, for example column 2 of row 5 gives C5. It is then
            // used to find a cell already made for that position.
            string cellReference = columnName + rowIndex;

            // Reads CellReference.Value directly, which relies on every cell in the row having a
            // reference. Cells created here always get one.
            Cell cell = row.Elements<Cell>().FirstOrDefault(c => c.CellReference.Value == cellReference);

            if (cell == null)
            {
                cell = new Cell { CellReference = cellReference };
                // Because callers fill columns in order, the row holds exactly columnIndex cells
                // when a new one is added. For column 0 on an empty row, 0 < 0 is false and
                // InsertAt at 0 places it first; for column 1, count 1 is not below 1, and
                // InsertAt at 1 places it after A.
                if (row.ChildElements.Count < columnIndex)
                {
                    row.AppendChild(cell);
                }
                else
                {
                    row.InsertAt(cell, (int)columnIndex);
                }
            }

            return cell;
        }

        /// <summary>
        /// Turns a zero-based column number into spreadsheet letters in a bijective base-26 scheme.
        /// For example 0 gives A, 25 gives Z, 26 gives AA and 27 gives AB.
        /// </summary>
        public static string GetColumnName(int index)
        {
            string columnName = string.Empty;

            do
            {
                // Adds the letter for the current remainder in front of the result, since the
                // lowest-order letter is worked out first.
                columnName = Convert.ToChar(65 + index % 26) + columnName;
                // Subtracting 1 after the division makes the scheme have no zero digit. For 26,
                // the first pass gives A and index becomes 0, the second pass adds another A, and
                // index then becomes -1, ending the loop with AA.
                index = index / 26 - 1;
            }
            while (index >= 0);

            return columnName;
        }

    }
}
