/*
 * Persists text, or objects serialized to JSON, in one file kept under the common application data
 * folder, in a subfolder named after the entry assembly. The constructor moves any existing file
 * of the given name into that folder and keeps a FileInfo for the new location. Write, Load and
 * their generic forms then all use that migrated path under one shared lock. The generic forms
 * serialize or deserialize with Json.NET around the text versions.
 */
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using SelviTo.Extensions;
using SelviTo.Security;
using SelviTo.Util;

namespace SelviTo.IO
{
    internal class File : IFile
    {
        /// <summary>
        /// Set from a hash of the filename as passed to the constructor, rather than of the
        /// migrated path.
        /// </summary>
        [JsonIgnore]
        protected string encryptionKey;

        [JsonIgnore]
        private FileInfo file;

        [JsonIgnore]
        private string filepath;

        public string FilePath
        {
            get
            {
                return this.filepath;
            }
        }

        [JsonIgnore]
        public bool Exists
        {
            get
            {
                // FileInfo caches its state, so Refresh is needed for Exists to reflect changes
                // made after the object was created.
                this.file.Refresh();
                return this.file.Exists;
            }
        }

        [JsonIgnore]
        private readonly object access = new object();

        public File(string filename)
        {
            if (!filename.IsNullOrBlank())
            {
                this.filepath = MigrateFileToProgramData(filename);

                this.file = new FileInfo(filepath);
                this.encryptionKey = SelviTo.Security.Cryptography.HashString(filename);
            }
            else
            {
                throw new ArgumentNullException("Filename cannot be null");
            }
        }

        public void Write(string data)
        {
            lock (access)
            {
                // A StreamWriter opened on a path replaces the file's existing contents rather
                // than appending to them.
                using (TextWriter writer = new StreamWriter(this.filepath))
                {
                    try
                    {
                        writer.Write(data);
                    }
                    catch (Exception)
                    {
                        throw;
                    }
                }
            }
        }

        public string Load()
        {
            lock (access)
            {
                using (TextReader reader = new StreamReader(this.filepath))
                {
                    try
                    {
                        return reader.ReadToEnd();
                    }
                    catch (Exception)
                    {
                        throw;
                    }
                }
            }
        }

        public T Load<T>()
        {
            lock (access)
            {
                // Load takes the same lock again on the same thread, which a C# lock allows, so
                // this nested call does not deadlock.
                var text = this.Load();

                // Rejects an empty file or one holding only NUL characters, such as a zero-byte
                // file or one of four '\0' chars, before Json.NET sees the text.
                if (String.IsNullOrEmpty(text) || text.All(c => c == '\0'))
                {
                    throw new FileLoadException("File appears to be null or empty");
                }

                return JsonConvert.DeserializeObject<T>(text);
            }
        }

        public void Write<T>(T data)
        {
            lock (access)
            {
                var json = JsonConvert.SerializeObject(data);

                this.Write(json);
            }
        }

        /// <summary>
        /// Builds commonData\&lt;entry assembly name&gt;\filename and creates the folder first if
        /// it is missing. It moves the file there only when it exists under the given name;
        /// File.Move throws if a file is already at the destination.
        /// </summary>
        private String MigrateFileToProgramData(String filename)
        {
            var sourceFile = new FileInfo(filename);

            var commonData = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData );

            var ralvinoDirectory = new DirectoryInfo( commonData + @"\" + AssemblyHelper.GetEntryAssemblyName() );

            var path = commonData + @"\" + AssemblyHelper.GetEntryAssemblyName() + @"\" + filename;

            if (!ralvinoDirectory.Exists)
            {
                ralvinoDirectory.Create();
            }

            if( sourceFile.Exists )
            {
                System.IO.File.Move(filename, path);
            }

            return path;
        }

        public void DeleteFile()
        {
            if (this.Exists)
            {
                this.file.Delete();
            }
        }
    }
}
