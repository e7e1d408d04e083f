/*
 * Stores contacts and their messages in a local SQLite file through Entity Framework Core and
 * merges fresh contact data into it. The context picks a per-platform file path and maps Contato
 * by the pair CodigoUsuario and CodigoDestinatario. Each Mensagem points to its contact through
 * the same pair. The generic helper opens a new context per call and applies pending migrations
 * first. It then either reads a user's contacts or upserts a batch in one save.
 */
using Microsoft.EntityFrameworkCore;
using SQLitePCL;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace _TALLEMEX.Models
{
    public class ContatoDatabaseContext : DbContext
    {
        private const string databaseName = "database5.db";
        public DbSet<Contato> Contatos { get; set; }
        public DbSet<Mensagem> Mensagens { get; set; }

        protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
        {
            string databasePath = "";
            // Only iOS and Android are handled; any other platform throws as soon as the context
            // is configured, that is, on its first use.
            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                    {
                        // Sets up the native SQLite provider for SQLitePCL on iOS before any
                        // connection is opened.
                        Batteries_V2.Init();
                        // Goes up from Documents into the sibling Library folder, so on iOS the
                        // file is MyDocuments/../Library/database5.db rather than inside
                        // Documents.
                        databasePath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "..", "Library", databaseName);
                        break;
                    }
                case Device.Android:
                    {
                        databasePath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), databaseName);
                        break;
                    }
                default:
                    {
                        throw new NotImplementedException("Platform not supported");
                    }
            }
            optionsBuilder.UseSqlite($"Filename={databasePath}");
        }
        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            // The composite key lets the same CodigoUsuario appear once per CodigoDestinatario.
            // Mensagem's foreign key below must list the same two columns in the same order.
            modelBuilder.Entity<Contato>().HasKey(c => new { c.CodigoUsuario, c.CodigoDestinatario });
            // Computed and display-only members are kept out of the table.
            modelBuilder.Entity<Contato>().Ignore(b => b.BindingContext);
            modelBuilder.Entity<Contato>().Ignore(b => b.Dispatcher);
            modelBuilder.Entity<Contato>().Ignore(b => b.LastMessage);
            modelBuilder.Entity<Contato>().Ignore(b => b.MensagensAgrupadas);
            modelBuilder.Entity<Contato>().Ignore(b => b.CodigoEvento);
            modelBuilder.Entity<Mensagem>().HasKey(c => c.IdMensagem);
            // the ids come from the chat server: a message added to a stored contact is a new row (EF Core 3 would take it for an existing one)
            modelBuilder.Entity<Mensagem>().Property(c => c.IdMensagem).ValueGeneratedNever();
            modelBuilder.Entity<Mensagem>().Ignore(b => b.BindingContext);
            modelBuilder.Entity<Mensagem>().Ignore(b => b.Dispatcher);

            modelBuilder.Entity<Mensagem>()
            .HasOne(p => p.Contato)
            .WithMany(b => b.Mensagens)
            .HasForeignKey(p => new { p.CodigoUsuario, p.CodigoDestinatario });

        }


    }

    public class ContatoDatabaseHelper<T> where T : ContatoDatabaseContext
    {
        protected async Task<ContatoDatabaseContext> CreateContextAsync()
        {
            // T must have a public parameterless constructor, or CreateInstance throws.
            ContatoDatabaseContext context = (ContatoDatabaseContext)Activator.CreateInstance(typeof(T));
            // Runs on every call, so each operation first brings the database file up to the
            // latest migration. The caller owns the returned context and must dispose it.
            await context.Database.MigrateAsync();
            return context;
        }
        public async Task<System.Collections.Generic.IEnumerable<Contato>> GetContatosAsync(int codigousuario)
        {
            using (var context = await CreateContextAsync())
            {
                // Matches the parameter against CodigoDestinatario, not CodigoUsuario.
                // AsNoTracking returns detached objects, so later edits to them are not saved
                // unless they are passed back through AddOrUpdateContatosAsync.
                return await context.Contatos
                .AsNoTracking()
                .Where(b => b.CodigoDestinatario == codigousuario)
                .Include(b => b.Mensagens)
                .OrderBy(b => b.NomePessoa)
                .ToListAsync();
            }
        }


        public async Task AddOrUpdateContatosAsync(System.Collections.Generic.IEnumerable<Contato> contatos)
        {
            using (var context = await CreateContextAsync())
            {
                foreach (Contato contato in contatos)
                {

                    // Loads the stored contact with its messages as tracked entities, so the
                    // changes below are written by the single SaveChangesAsync after the loop.
                    var existingBlog = context.Contatos.Include(b => b.Mensagens)
                    .FirstOrDefault(b => b.CodigoUsuario == contato.CodigoUsuario && b.CodigoDestinatario == contato.CodigoDestinatario);
                    if (existingBlog == null)
                    {
                        // A new contact is added with its whole Mensagens graph, so its messages
                        // are inserted too.
                        await context.AddAsync(contato);
                    }
                    else
                    {
                        // SetValues copies scalar properties only; the Mensagens collection is
                        // merged by hand below.
                        context.Entry(existingBlog)
                                .CurrentValues
                                .SetValues(contato);
                        // Messages are matched by IdMensagem: unknown ids are added as new rows
                        // and known ones are overwritten. Stored messages missing from the
                        // incoming contact are left as they are.
                        foreach (Mensagem mensagem in contato.Mensagens)
                        {
                            var existingMensagem = existingBlog.Mensagens.Where(p => p.IdMensagem == mensagem.IdMensagem).FirstOrDefault();
                            if (existingMensagem == null)
                            {
                                existingBlog.Mensagens.Add(mensagem);
                            }
                            else
                            {
                                context.Entry(existingMensagem)
                               .CurrentValues
                               .SetValues(mensagem);
                            }
                        }
                    }
                }
                try
                {
                    await context.SaveChangesAsync();
                }
                catch (Exception)
                {
                }
            }
        }
    }
}
