/*
 * Entity Framework Core migration that adds a nullable text column NomeEvento to the Contatos
 * table. Up adds the column and Down drops it again. BuildTargetModel records the full model as it
 * stands after this step, and the tooling compares against it when the next migration is
 * generated. In that model Contatos is keyed by the pair CodigoUsuario and CodigoDestinatario, and
 * each Mensagem points back to its Contato through the same pair.
 */
using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;

namespace _TALLEMEX.ConsoleApp.Migrations
{
    /// <summary>
    /// Binds the migration to ContatoDatabaseContext; the id in the Migration attribute orders it
    /// after initial.
    /// </summary>
    [DbContext(typeof(_TALLEMEX.Models.ContatoDatabaseContext))]
    [Migration("20190916190754_AddNomeEvento")]
    public class AddNomeEvento : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Nullable, so rows already in Contatos take NULL and need no default value.
            migrationBuilder.AddColumn<string>(
                name: "NomeEvento",
                table: "Contatos",
                nullable: true);
        }

        /// <summary>
        /// Removing the column also discards any NomeEvento values stored in it.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropColumn(
                name: "NomeEvento",
                table: "Contatos");
        }

        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
            modelBuilder
                .HasAnnotation("ProductVersion", "2.2.6-servicing-10079");

            modelBuilder.Entity("_TALLEMEX.Models.Contato", b =>
                {
                    b.Property<int>("CodigoUsuario");

                    b.Property<int>("CodigoDestinatario");

                    b.Property<string>("ApelidoPessoa");

                    b.Property<bool>("Bloqueado");

                    b.Property<string>("CargoPessoa");

                    b.Property<string>("CartaoCor");

                    b.Property<string>("CelularUsuario");

                    b.Property<int>("CodigoConvidado");

                    b.Property<string>("EmailUsuario");

                    b.Property<string>("Img");

                    b.Property<string>("NomeEvento");

                    b.Property<string>("NomeFantasia");

                    b.Property<string>("NomePessoa");

                    b.Property<string>("TelefoneUsuario");

                    b.Property<string>("TipoConvidado");

                    b.HasKey("CodigoUsuario", "CodigoDestinatario");

                    b.ToTable("Contatos");
                });

            modelBuilder.Entity("_TALLEMEX.Models.Mensagem", b =>
                {
                    // The database assigns IdMensagem on insert; the initial migration made it an
                    // SQLite autoincrement column.
                    b.Property<int>("IdMensagem")
                        .ValueGeneratedOnAdd();

                    b.Property<int>("CodigoDestinatario");

                    b.Property<int>("CodigoUsuario");

                    b.Property<DateTime>("DataEnvio");

                    b.Property<bool>("IsSender");

                    b.Property<bool>("Lida");

                    b.Property<string>("Status");

                    b.Property<string>("Texto");

                    b.HasKey("IdMensagem");

                    b.HasIndex("CodigoUsuario", "CodigoDestinatario");

                    b.ToTable("Mensagens");
                });

            modelBuilder.Entity("_TALLEMEX.Models.Mensagem", b =>
                {
                    // Cascade delete: removing a Contato row also removes every Mensagens row with
                    // its CodigoUsuario and CodigoDestinatario pair.
                    b.HasOne("_TALLEMEX.Models.Contato", "Contato")
                        .WithMany("Mensagens")
                        .HasForeignKey("CodigoUsuario", "CodigoDestinatario")
                        .OnDelete(DeleteBehavior.Cascade);
                });
#pragma warning restore 612, 618
        }
    }
}
