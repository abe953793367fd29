namespace SelroTro.ProfiBiznesWS
{
    using System;
    using System.Collections.Generic;
    using System.IO;

    /// <summary>
    /// The cl cache plik.
    /// </summary>
    public class CLCachePlik
    {
        /// <summary>
        /// The wielkosc paczki.
        /// </summary>
        public int WielkoscPaczki = 10000000;

        /// <summary>
        /// Gets or sets the plik.
        /// </summary>
        private byte[] plik;

        /// <summary>
        /// Gets or sets the plik_tekst.
        /// </summary>
        private List<string> plik_tekst;

        /// <summary>
        /// Initializes a new instance of the <see cref="CLCachePlik"/> class.
        /// </summary>
        /// <param name="path">
        /// The path.
        /// </param>
        /// <param name="tekst">
        /// The tekst.
        /// </param>
        public CLCachePlik(string path, bool tekst)
        {
            // Text mode fills only plik_tekst and binary mode only plik; the getters for the other
            // mode then return null.
            if (tekst)
            {
                this.plik_tekst = new List<string>();
                // If reading throws, the reader is not closed, because there is no using block.
                var sr = new StreamReader(path);
                while (!sr.EndOfStream)
                {
                    this.plik_tekst.Add(sr.ReadLine());
                }
                sr.Close();
            }
            else
            {
                var fs = new FileStream(path, FileMode.Open, FileAccess.Read);

                var br = new BinaryReader(fs);

                var wielkosc_num = fs.Length;

                // The whole file is held in memory; a file over int.MaxValue bytes cannot fit in
                // one array.
                this.plik = new byte[wielkosc_num];

                for (long i = 0; i < wielkosc_num; i++)
                {
                    this.plik[i] = br.ReadByte();
                }

                br.Close();
                fs.Close();
            }
        }

        /// <summary>
        /// Zwroc plik.
        /// </summary>
        /// <returns>
        /// The <see cref="byte[]"/>.
        /// </returns>
        public byte[] ZwrocPlik()
        {
            return this.plik;
        }

        /// <summary>
        /// Zwroc plik czesc.
        /// </summary>
        /// <param name="numer_paczki">
        /// The numer paczki.
        /// </param>
        /// <returns>
        /// The <see cref="byte[]"/>.
        /// </returns>
        public byte[] ZwrocPlikCzesc(int numer_paczki)
        {
            var wielkosc = this.plik.GetLength(0);
            // Chunks are numbered from 0: with 10,000,000-byte chunks, chunk 2 starts at byte
            // 20,000,000. A large chunk number can overflow int here.
            var from = numer_paczki * this.WielkoscPaczki;
            if (from >= wielkosc)
            {
                // A chunk past the end yields null rather than an empty array.
                return null;
            }

            var ile = this.WielkoscPaczki;
            if (wielkosc - from < ile)
            {
                // The last chunk is shorter: a 25,000,000-byte file gives a final chunk of
                // 5,000,000 bytes.
                ile = wielkosc - from;
            }

            var body = new byte[ile];

            for (int i = from; i < from + ile; i++)
            {
                body[i - from] = this.plik[i];
            }

            return body;
        }

        /// <summary>
        /// Zwroc wielkosc pliku i liczbe paczek.
        /// </summary>
        /// <param name="liczba_paczek">
        /// The liczba_paczek.
        /// </param>
        /// <returns>
        /// The <see cref="int"/>.
        /// </returns>
        public int ZwrocWielkoscPliku_LiczbePaczek(out int liczba_paczek)
        {
            var wielkosc = this.plik.GetLength(0);
            // Rounded up so a partial tail counts as a chunk: 25,000,000 / 10,000,000 = 2.5,
            // giving 3. An empty file gives 0.
            liczba_paczek = Decimal.ToInt32(Math.Ceiling(wielkosc / (decimal)this.WielkoscPaczki));
            return wielkosc;
        }

        /// <summary>
        /// Zwroc plik tekst.
        /// </summary>
        /// <returns>
        /// The <see cref="List"/>.
        /// </returns>
        public List<string> ZwrocPlikTekst()
        {
            return this.plik_tekst;
        }
    }
}
