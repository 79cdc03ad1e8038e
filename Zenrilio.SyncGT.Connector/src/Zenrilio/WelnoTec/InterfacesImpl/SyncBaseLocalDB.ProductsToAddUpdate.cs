using Zenrilio.ConnectorAPI.DTO;
using Zenrilio.ConnectorAPI.Interfaces;
using Zenrilio.WelnoTec.ExtensionMethods;
using Zenrilio.SyncGT.Connector.Security;
using Simple.Data;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Zenrilio.WelnoTec.InterfacesImpl
{
    /// <summary>
    /// Implementacja interfejsów synchronizujących systemu ZenriLio dostosowane pod system GT z bazy danych MSSQL. Klasa obsługuje interfejsy od ISyncBaseLocalDB do ISyncBaseLocalDB_V9.
    /// </summary>
    /// <remarks>
    /// Jeżeli tworzymy konektor synchronizacji dla systemu ZenriLio i chcemy podpiąć dodatkowe obiektów biznesowe, 
    /// to w aktualnej implementacji nie musimy implementować wszystkich metod z interfejsu, ponieważ wszyskie interefejsy 
    /// synchronyzujące dziedziczą po ISyncBaseLocalDB. 
    /// Klasa ta mogła by zatem implementować tylko te metody, które używają parametrów z klas dziedziczących po obiektach bazowych.
    /// (u nas ta klasa implementuje wszystkie metody).
    /// </remarks>
    public partial class SyncBaseLocalDB : ISyncBaseLocalDB_V9, IDisposable
    {
                /// <summary>
        /// Metoda realizuje pobranie towarów do dodania lub aktualizacji dla danego okresu (limitu).
        /// </summary>
        /// <param name="syncTime"></param>
        /// <param name="page"></param>
        /// <param name="packageSize"></param>
        /// <param name="limit"></param>
        /// <returns></returns>
        public IList<ProductDtoAPI> GetProductsToAddUpdate(DateTime syncTime, int page, int packageSize, int limit)
        {
            // Runs before the try block, so a failed access check is not caught and logged here;
            // it reaches the caller as an exception instead of a null result.
            SecurityVerifier.VerifyAccess(_initializationPassed);

            IList<ProductDtoAPI> ret = new List<ProductDtoAPI>();

            try
            {
                //kilka zmiennych pomocniczych używanych dalej
                string syncDateTime;

                // Holds the dynamic Simple.Data result of the stored procedure, so column names
                // below are bound only at run time and a renamed or missing column fails during
                // the loop, not at compile time.
                dynamic productRows;

                ProductDtoAPI_V3 productDtoAPI;


                //formatujemy czas
                syncDateTime = FormatDateToSql(syncTime);

                //wywołujemy procedurę składowaną
                productRows = Database.OpenConnection(_serviceArgs.GetConnectionString()).dbo.spZenrilioTowarSynch(packageSize, page, limit, syncDateTime);

                //iterujemy po kolekcji
                foreach (var productRow in productRows)
                {
                    //inicjujemy wartości
                    productDtoAPI = new ProductDtoAPI_V3();

                    {//[FK ObjektowId, ObjektSymbol, ObjektNazwa] stosujemy pojedynczy wiersz z tabeli, ponieważ pobieramy przekrój danych, a pojedyncza tabela nie zwróci odpowiednich danych

                        {
                            // Read as a nullable int so a NULL column does not throw on
                            // conversion; when it is null, SubiektId keeps the default of a new
                            // ProductDtoAPI_V3.
                            int? subiektId = productRow.SubiektId;
                            if (subiektId != null)
                            {
                                productDtoAPI.SubiektId = (int)subiektId;
                            }
                        }

                        //jeżeli działasz na dwóch bazach Subiekt GT, to uzupełnij celowo w inny sposób nie będziesz w stanie uzyskać zgodności w pozycjach w której wskazujesz towar
                        productDtoAPI.ZenrilioId = productRow.MultiStoreId;

                        {
                            //nazwa produktu/towaru,
                            string nazwa = productRow.tw_Nazwa;
                            // Empty strings are treated like NULL for the text fields, so an empty
                            // name leaves the default instead of overwriting it with an empty
                            // value.
                            if (!String.IsNullOrEmpty(nazwa))
                            {
                                productDtoAPI.Name = nazwa;
                            }
                        }

                        {
                            //ProductType (ustawiamy typ towaru),
                            int? productType = productRow.tw_Rodzaj;
                            if (productType != null)
                            {
                                productDtoAPI.ProductType = (int)productType;
                            }
                        }

                        {
                            //symbol towaru, 
                            string value = productRow.tw_Symbol;
                            if (!String.IsNullOrEmpty(value))
                            {
                                productDtoAPI.Symbol = value;
                            }
                        }


                        {
                            //opis towaru
                            string value = productRow.tw_Opis;
                            if (!String.IsNullOrEmpty(value))
                            {
                                productDtoAPI.Description = value;
                            }
                        }

                        {
                            //jednostka miary  
                            string value = productRow.tw_JednMiary;
                            if (!String.IsNullOrEmpty(value))
                            {
                                productDtoAPI.Unit = value;
                            }
                        }


                        {
                            //Klasyfikacja wyrobów i usług – rodzaje wyrobów i usług, PKWiU 
                            string value = productRow.tw_PKWiU;
                            if (!String.IsNullOrEmpty(value))
                            {
                                productDtoAPI.PKWiU = value;
                            }
                        }


                        {
                            //kod podstawowy towaru – numer katalogowy, kod kreskowy lub inny; z pominięciem zasad określenia kodów alternatywnych  
                            string value = productRow.tw_PodstKodKresk;
                            if (!String.IsNullOrEmpty(value))
                            {
                                productDtoAPI.Barcode = value;
                            }
                        }


                        {
                            //adres strony internetowej (WWW)
                            string value = productRow.tw_WWW;
                            if (!String.IsNullOrEmpty(value))
                            {
                                productDtoAPI.WWW = value;
                            }
                        }


                        {
                            //uwagi  
                            string value = productRow.tw_Uwagi;
                            if (!String.IsNullOrEmpty(value))
                            {
                                productDtoAPI.Remarks = value;
                            }
                        }

                        {
                            //objętość (m3)    
                            decimal? value = productRow.tw_Objetosc;
                            if (value != null)
                            {
                                //ustawiamy
                                productDtoAPI.Volume = value;
                                // The unit is set only when a volume is present, so a product
                                // without volume carries neither a value nor a unit.
                                productDtoAPI.VolumeUnit = "m3";
                            }
                        }

                        {
                            //masa    
                            decimal? value = productRow.tw_Masa;
                            if (value != null)
                            {
                                //ustawiamy
                                productDtoAPI.Mass = value;
                                // As with volume, the mass unit is tied to a present mass value; a
                                // NULL mass leaves both unset.
                                productDtoAPI.MassUnit = "kg";
                            }
                        }

 
                        {
                            //Wysokosc cm 
                            decimal? value = productRow.tw_Wysokosc;
                            // Height, width and depth get no unit here, unlike volume and mass; a
                            // NULL dimension leaves the property unset.
                            if (value != null)
                            {
                                //ustawiamy
                                productDtoAPI.Height = value;
                            }
                        }
                        {
                            //Szerokosc cm    
                            decimal? value = productRow.tw_Szerokosc;
                            if (value != null)
                            {
                                //ustawiamy
                                productDtoAPI.Width = value;
                            }
                        }
                        {
                            //Glebokosc cm    
                            decimal? value = productRow.tw_Glebokosc;

                            if (value != null)
                            {
                                //ustawiamy
                                productDtoAPI.Depth = value;
                            }
                        }



                        {
                            //opis cech    
                            string value = productRow.tw_Charakter;
                            if (!String.IsNullOrEmpty(value))
                            {
                                productDtoAPI.Characteristics = value;
                            }
                        }


                        {
                            //ustawiamy jako aktywny bez parametrów
                            productDtoAPI.IsActive = true;

                            // The flags are read as nullable because the procedure row may hold
                            // NULL; each null gets its own default in the condition below.
                            bool? usuniety = productRow.tw_Usuniety; //odczytujemy 
                            bool? zablokowany = productRow.tw_Zablokowany; //odczytujemy 
                            bool? sklepInternetowy = productRow.tw_SklepInternet; //odczytujemy 

                            //usunięty lub zablokowany lub nie sklepie internetowym
                            if ((usuniety ?? false) || (zablokowany ?? false) || !(sklepInternetowy ?? true))
                            {
                                productDtoAPI.IsActive = false;
                            }
                        }

                        {
                            //pole 1
                            string pole1 = productRow.tw_Pole1;
                            // The custom fields check only for null, unlike the text fields above,
                            // so an empty string from the database is still copied into the field.
                            if (pole1 != null)
                            {
                                productDtoAPI.CustomField1 = pole1;
                            }
                        }

                        {
                            //pole 2
                            string pole2 = productRow.tw_Pole2;
                            if (pole2 != null)
                            {
                                productDtoAPI.CustomField2 = pole2;
                            }
                        }

                        {
                            //pole 3
                            string pole3 = productRow.tw_Pole3;
                            if (pole3 != null)
                            {
                                productDtoAPI.CustomField3 = pole3;
                            }
                        }

                        {
                            //pole 4
                            string pole4 = productRow.tw_Pole4;
                            if (pole4 != null)
                            {
                                productDtoAPI.CustomField4 = pole4;
                            }
                        }

                        {
                            //pole 5
                            string pole5 = productRow.tw_Pole5;
                            if (pole5 != null)
                            {
                                productDtoAPI.CustomField5 = pole5;
                            }
                        }

                        {
                            //pole 6
                            string pole6 = productRow.tw_Pole6;
                            if (pole6 != null)
                            {
                                productDtoAPI.CustomField6 = pole6;
                            }
                        }

                        {
                            //pole 7
                            string pole7 = productRow.tw_Pole7;
                            if (pole7 != null)
                            {
                                productDtoAPI.CustomField7 = pole7;
                            }
                        }

                        {
                            //pole 8
                            string pole8 = productRow.tw_Pole8;
                            if (pole8 != null)
                            {
                                productDtoAPI.CustomField8 = pole8;
                            }
                        }

                        {
                            //grupa towarów
                            productDtoAPI.ZenrilioGroupId = productRow.mt_MultiStoreGroupId;
                        }

                        {
                            //stawka VAT
                            productDtoAPI.ZenrilioVATStakeId = productRow.mt_MultiStoreVatId;
                        }

                        {
                            //producent 
                            productDtoAPI.ZenrilioProducerId = productRow.mt_MultiStoreProducerId;
                        }

                        {
                            //wariant produktu
                            productDtoAPI.ZenrilioProductVariantGroupId = productRow.mt_MultiStoreModelId;
                        }


                    }

                    //dodajemy do listy
                    ret.Add(productDtoAPI);

                }//for

                //jeżeli elementów więcej niż 0
                if (ret.Count() > 0)
                {
                    // Logged only for a non-empty page, so empty pages leave no entry in the log.
                    Log.Info("      Produkty do dodania/aktualizacji: " + (ret.Count()));
                }

            }
            catch (Exception ex)
            {//złap wyjątek

                //loguj wyjątek
                Log.LogException(ex, true);

                // On any failure the caller gets null, not an empty list, so callers must tell "no
                // changes in this page" (empty list) apart from "the read failed" (null).
                return null;
            }

            // The list holds one entry per row returned by the procedure, in the order the
            // procedure returned them.
            return ret;
        }
    }
}
